using UnityEngine;

namespace DrameLor.Framework.Input
{
    /// <summary>
    /// The fixed gameplay actions of one frame. Empty is what an inactive provider reports.
    /// </summary>
    public readonly struct InputFrame
    {
        public static InputFrame Empty => default;

        public InputFrame(Vector2 move, Vector2 look, bool jump, bool sprint, bool interact)
        {
            Move = move;
            Look = look;
            Jump = jump;
            Sprint = sprint;
            Interact = interact;
        }

        public Vector2 Move { get; }
        public Vector2 Look { get; }
        public bool Jump { get; }
        public bool Sprint { get; }
        public bool Interact { get; }
    }
}
