using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace TelemetryEngine.Utils
{
    /// <summary>
    /// Helps make copies of object graphs (dashboards, pages) that can live beside their source.
    /// </summary>
    public static class DuplicationHelper
    {
        /// <summary>
        /// Gives every Guid property named ...ID in the graph from root a new value. The same old
        /// value always gets the same new one, so IDs that refer to each other still match.
        /// Objects whose type name (or full name) is in ignoredObjectTypeNames, and properties
        /// named in ignoredPropertyNames, keep their IDs. With bRecursive the objects and lists
        /// the properties hold are visited too, else only root's own properties.
        /// </summary>
        public static void RemapIDGuids(object root, List<string> ignoredObjectTypeNames, List<string> ignoredPropertyNames, bool bRecursive = true)
        {
            var remapped = new Dictionary<Guid, Guid>();
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            Remap(root, ignoredObjectTypeNames ?? new List<string>(), ignoredPropertyNames ?? new List<string>(), bRecursive, remapped, visited);
        }

        private static void Remap(object item, List<string> ignoredObjectTypeNames, List<string> ignoredPropertyNames, bool bRecursive,
            Dictionary<Guid, Guid> remapped, HashSet<object> visited)
        {
            if (item == null || item is string || item.GetType().IsValueType || !visited.Add(item))
            {
                return;
            }

            var type = item.GetType();
            if (ignoredObjectTypeNames.Contains(type.Name) || ignoredObjectTypeNames.Contains(type.FullName))
            {
                return;
            }

            if (item is IEnumerable items)
            {
                foreach (var child in items)
                {
                    Remap(child, ignoredObjectTypeNames, ignoredPropertyNames, bRecursive, remapped, visited);
                }

                return;
            }

            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || ignoredPropertyNames.Contains(property.Name))
                {
                    continue;
                }

                if (property.PropertyType == typeof(Guid) || property.PropertyType == typeof(Guid?))
                {
                    if (property.CanWrite && property.Name.EndsWith("ID", StringComparison.Ordinal) && property.GetValue(item) is Guid oldID && oldID != Guid.Empty)
                    {
                        if (!remapped.TryGetValue(oldID, out var newID))
                        {
                            newID = Guid.NewGuid();
                            remapped.Add(oldID, newID);
                        }

                        property.SetValue(item, newID);
                    }
                }
                else if (bRecursive && !property.PropertyType.IsValueType && property.PropertyType != typeof(string))
                {
                    Remap(property.GetValue(item), ignoredObjectTypeNames, ignoredPropertyNames, bRecursive, remapped, visited);
                }
            }
        }
    }
}
