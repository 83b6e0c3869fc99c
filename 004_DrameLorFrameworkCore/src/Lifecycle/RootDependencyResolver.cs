/*
 * Orders roots so every root comes after the roots it names through DependsOnAttribute, using a
 * depth-first topological sort. Roots and each root's dependencies are visited in ordinal order of
 * type full name, so the same set of roots gives the same result whatever the input order. A
 * dependency may also be met by a parent context; it is then checked but not added to the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    public static class RootDependencyResolver
    {
        public static List<FrameworkRoot> Resolve(
            IEnumerable<FrameworkRoot> roots,
            FrameworkContext parentContext = null)
        {
            if (roots == null)
                throw new ArgumentNullException(nameof(roots));

            var allRoots = roots.ToList();
            ValidateRoots(allRoots);

            var sorted = new List<FrameworkRoot>();
            var visited = new HashSet<FrameworkRoot>();
            var visiting = new HashSet<FrameworkRoot>();

            // Example: roots A marked DependsOn(B), B and C. Visiting A first visits B, adding B
            // then A; B is already visited, then C is added, giving B, A, C.
            foreach (var root in allRoots.OrderBy(
                         r => r.GetType().FullName,
                         StringComparer.Ordinal))
            {
                Visit(root, allRoots, parentContext, sorted, visited, visiting);
            }

            return sorted;
        }

        private static void ValidateRoots(List<FrameworkRoot> roots)
        {
            foreach (var root in roots)
            {
                // UnityEngine.Object's == treats destroyed components as null, so destroyed roots
                // are caught here too.
                if (root == null)
                    throw new InvalidOperationException(
                        "Framework contains a missing or destroyed Root.");
            }

            var duplicate = roots
                .GroupBy(r => r.GetType())
                .FirstOrDefault(g => g.Count() > 1);

            if (duplicate != null)
                throw new InvalidOperationException(
                    $"Duplicate root type: {duplicate.Key.Name}. " +
                    "Only one instance of each Root type is allowed.");
        }

        private static void Visit(
            FrameworkRoot root,
            List<FrameworkRoot> allRoots,
            FrameworkContext parentContext,
            List<FrameworkRoot> sorted,
            HashSet<FrameworkRoot> visited,
            HashSet<FrameworkRoot> visiting)
        {
            if (visited.Contains(root))
                return;

            // A root still in visiting is on the current path, so reaching it again means a cycle;
            // A depending on B and B on A is reported at A.
            if (!visiting.Add(root))
                throw new InvalidOperationException(
                    $"Circular dependency detected at {root.GetType().Name}.");

            // Passing true also collects attributes from base types; repeated entries for one type
            // are collapsed.
            var dependencies = root.GetType()
                .GetCustomAttributes(typeof(DependsOnAttribute), true)
                .Cast<DependsOnAttribute>()
                .Select(a => a.RootType)
                .Distinct()
                .OrderBy(t => t.FullName, StringComparer.Ordinal);

            foreach (var dependencyType in dependencies)
            {
                if (!typeof(FrameworkRoot).IsAssignableFrom(dependencyType))
                    throw new InvalidOperationException(
                        $"{root.GetType().Name} declares invalid dependency " +
                        $"{dependencyType.Name}. Expected a FrameworkRoot type.");

                // Matching by assignability lets a dependency name a base or abstract root type
                // and be met by a subclass; two matches are ambiguous and rejected.
                var candidates = allRoots
                    .Where(r => dependencyType.IsAssignableFrom(r.GetType()))
                    .ToList();

                if (candidates.Count > 1)
                    throw new InvalidOperationException(
                        $"{root.GetType().Name} depends on {dependencyType.Name}, " +
                        "but multiple matching Roots were found.");

                if (candidates.Count == 1)
                {
                    Visit(
                        candidates[0],
                        allRoots,
                        parentContext,
                        sorted,
                        visited,
                        visiting);
                }
                else if (!HasParentDependency(parentContext, dependencyType))
                {
                    // Reached only when no local root matches and the parent context has no such
                    // root either.
                    throw new InvalidOperationException(
                        $"{root.GetType().Name} depends on {dependencyType.Name}, " +
                        "but it was not found.");
                }
            }

            // Adding after the recursion puts each root after all its dependencies.
            visiting.Remove(root);
            visited.Add(root);
            sorted.Add(root);
        }

        private static bool HasParentDependency(
            FrameworkContext parentContext,
            Type dependencyType)
        {
            if (parentContext == null)
                return false;

            return parentContext.ContainsRoot(dependencyType);
        }
    }
}
