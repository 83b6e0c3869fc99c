// Stand-in for Unity's Input System package (InputActionAsset and its .inputactions JSON): written
// for this project, not the package's code.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Loads maps, actions and bindings from .inputactions JSON and finds maps by name; unlike the
    /// package, it keeps no ids, control schemes, interactions or processors, and FindActionMap
    /// matches names only (case-insensitively), where the package also accepts a map's id.
    /// </summary>
    public class InputActionAsset : ScriptableObject
    {
        private List<InputActionMap> _maps = new List<InputActionMap>();

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            InputActionMap found = _maps.Find(map => string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase));

            if (found == null && throwIfNotFound)
                throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'.", nameof(nameOrId));

            return found;
        }

        /// <summary>
        /// Reads the .inputactions format: maps with actions, and bindings that name their action.
        /// A binding naming no action of its map is dropped.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            using JsonDocument document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            var asset = new InputActionAsset { name = Text(root, "name") };

            foreach (JsonElement map in Items(root, "maps"))
            {
                var bindings = new List<InputBinding>();

                foreach (JsonElement binding in Items(map, "bindings"))
                {
                    bindings.Add(new InputBinding
                    {
                        name = Text(binding, "name") ?? string.Empty,
                        path = Text(binding, "path") ?? string.Empty,
                        action = Text(binding, "action") ?? string.Empty,
                        isComposite = Flag(binding, "isComposite"),
                        isPartOfComposite = Flag(binding, "isPartOfComposite")
                    });
                }

                var actions = new List<InputAction>();

                foreach (JsonElement action in Items(map, "actions"))
                {
                    string actionName = Text(action, "name");
                    string type = Text(action, "type");
                    // A type other than Value or Button makes Enum.Parse throw here, while the
                    // package also has PassThrough.
                    actions.Add(new InputAction(
                        actionName,
                        string.IsNullOrEmpty(type) ? InputActionType.Value : Enum.Parse<InputActionType>(type, true),
                        Text(action, "expectedControlType") ?? string.Empty,
                        bindings.FindAll(binding => string.Equals(binding.action, actionName, StringComparison.OrdinalIgnoreCase)).ToArray()));
                }

                asset._maps.Add(new InputActionMap(Text(map, "name"), actions));
            }

            return asset;
        }

        /// <summary>
        /// A copy owns its maps, so enabling them or overriding bindings leaves the original alone.
        /// </summary>
        protected override Object CloneObject()
        {
            var copy = (InputActionAsset)base.CloneObject();
            copy._maps = _maps.ConvertAll(map => map.Clone());
            return copy;
        }

        private static string Text(JsonElement element, string property) =>
            element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

        private static bool Flag(JsonElement element, string property) =>
            element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.True;

        private static IEnumerable<JsonElement> Items(JsonElement element, string property)
        {
            if (element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in value.EnumerateArray())
                    yield return item;
            }
        }
    }
}
