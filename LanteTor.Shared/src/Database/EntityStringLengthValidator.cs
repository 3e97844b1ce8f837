/*
 * Truncates any string property of an entity that is longer than the limit its
 * StringLengthAttribute declares, and returns a warning line for each property it cut. The first
 * call for a runtime type scans its properties by reflection and caches each qualifying property
 * with its maximum length in a static concurrent dictionary. Later calls for the same type reuse
 * that cache and only read, compare and, when needed, write values. An empty string means nothing
 * was truncated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LanteTor.Shared.Database
{
    public static class EntityStringLengthValidator
    {
        //<Type, <Property, StringLength>>
        private static ConcurrentDictionary<Type, ConcurrentDictionary<System.Reflection.PropertyInfo, Int32>> _validationEntityTypes = new ConcurrentDictionary<Type, ConcurrentDictionary<System.Reflection.PropertyInfo, Int32>>();

        public static string ValidateStringLengths<T>(T entity) where T : class
        {
            string warningMessage = "";


            var type = entity.GetType();

            // The key is entity.GetType() rather than T, so a derived entity passed as its base
            // type is scanned and cached under its own type.
            if(!_validationEntityTypes.ContainsKey(type))
            {
                _validationEntityTypes.TryAdd(type, new ConcurrentDictionary<System.Reflection.PropertyInfo, int>());
                var TypeToValidate = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                                         .Where(e => (e.PropertyType == typeof(string)) && e.CustomAttributes.Count() > 0);

                foreach (var prop in TypeToValidate)
                {
                    var attrib = prop.CustomAttributes.Where(e => (e.AttributeType == typeof(StringLengthAttribute))).FirstOrDefault();
                    // Only constructor arguments are counted, and named values such as
                    // MinimumLength are held separately from them, so [StringLength(50,
                    // MinimumLength = 2)] still qualifies with a limit of 50.
                    if (attrib != null && attrib.ConstructorArguments != null && attrib.ConstructorArguments.Count == 1)
                    {
                        if (attrib.ConstructorArguments[0].ArgumentType == typeof(int))
                        {
                            var maxLen = (int)attrib.ConstructorArguments[0].Value;
                            _validationEntityTypes[type].TryAdd(prop, maxLen);
                        }
                    }
                }
            }

            foreach(var ToValidate in _validationEntityTypes[type])
            {
                var prop = ToValidate.Key;
                var maxLen = ToValidate.Value;

                var stringValue = (string)prop.GetValue(entity);

                // Null and empty values are never over any limit, so they are left untouched.
                if (!String.IsNullOrEmpty(stringValue))
                {
                    if (stringValue.Length > maxLen)
                    {
                        // Example: with a limit of 5 and the value "abcdefgh", the property
                        // becomes "abcde" and the message gains "Name [StringLengthAttribute(5)]
                        // value of abcdefgh exceeds maxLen, truncating to abcde" plus CRLF.
                        var truncatedValue = stringValue.Substring(0, maxLen);
                        prop.SetValue(entity, truncatedValue);
                        warningMessage += prop.Name + " [StringLengthAttribute(" + maxLen + ")] value of " + stringValue + " exceeds maxLen, truncating to " + truncatedValue + "\r\n";
                    }
                }
            }

            return warningMessage;
        }
    }
}
