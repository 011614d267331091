using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using PublicHousingApp.Validation;

namespace PublicHousingApp.Utilities
{
    /// <summary>
    /// Class ValidationExtensions. This class cannot be inherited.
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Converts from validatable.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns>System.Object.</returns>
        public static object ConvertFromValidatable( object from, object to) 
        { 
            // Copies every public property of the source that has a same-named property on the
            // target. As in ConvertToValidatable, a null source leaves the target untouched.
            foreach (var propertyInfo in from?.GetType().GetProperties() ?? new PropertyInfo[0])
            { 
                var property = to.GetType().GetProperty(propertyInfo.Name);
                if(property != null) 
                { 
                    // A source property of a validatable type (one that implements IValidity) is
                    // unwrapped through its "Value" property, and a null wrapper throws.
                    if( typeof(IValidity).IsAssignableFrom(propertyInfo.PropertyType))
                        property.SetValue(to, propertyInfo.PropertyType.GetProperty("Value").GetValue((IValidity)propertyInfo.GetValue(from)));
                    // same type or not but not ValidatableProperty
                    else if (property.PropertyType == propertyInfo.PropertyType)
                    {
                        // Matching types are copied by reference, so reference-type values end up
                        // shared between the two objects.
                        property.SetValue(to, propertyInfo.GetValue(from));
                    }
                    else
                    {
                        // For any other type pair the target type needs a parameterless
                        // constructor. The value is converted recursively; a null source value
                        // gives a default-constructed target object.
                        property.SetValue(to, ConvertFromValidatable(propertyInfo.GetValue(from), Activator.CreateInstance(property.PropertyType)));
                    }
                } 
            }
            return to;
        }

        /// <summary>
        /// Converts from validatable.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="from">From.</param>
        /// <returns>T.</returns>
        public static T ConvertFromValidatable<T>(object from) where T : new()
        {
            // T must have a public parameterless constructor; the result is the new instance
            // filled in.
            return (T) ConvertFromValidatable(from, new T());
        }

        /// <summary>
        /// Converts to validatable.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <returns>System.Object.</returns>
        public static object ConvertToValidatable(object from, object to)
        {
            // for each property (not null) in from object
            foreach (var propertyInfo in from?.GetType().GetProperties() ?? new PropertyInfo[0])
            {
                // Lookup is by name only, so a same-named property of an unrelated type still goes
                // down one of the branches below.
                var property = to.GetType().GetProperty(propertyInfo.Name);
                // if the corresponding property also exists in to object 
                // (regardless of type)
                // and the property on to object is settable
                if (property != null && property.CanWrite)
                {
                    
                    // We Want to assign a validatable property from perhaps a primitive
                    if (typeof(IValidity).IsAssignableFrom(property.PropertyType))
                    {
                        // The new wrapper is built from the target property's type and must expose
                        // a settable "Value".
                        var wrapper = Activator.CreateInstance(property.PropertyType);
                        wrapper.GetType().GetProperty("Value").SetValue(wrapper, propertyInfo.GetValue(from));
                        property.SetValue(to, wrapper);
                    }
                    // We want to asign two of the same types.
                    else if (property.PropertyType == propertyInfo.PropertyType)
                    {
                        // Matching types are copied by reference, so lists and other objects end
                        // up shared rather than cloned.
                        property.SetValue(to, propertyInfo.GetValue(from));
                    }
                    // Array to Array
                    else if (typeof(IList).IsAssignableFrom(propertyInfo.PropertyType) && typeof(IList).IsAssignableFrom(property.PropertyType))
                    {
                        
                        // Items are appended to any list the target already holds, so converting
                        // twice into the same target duplicates its entries.
                        var fromList = ((IList)propertyInfo.GetValue(from));
                        // An array is filled through a list of its element type, as arrays can't grow.
                        var elementType = property.PropertyType.GetElementType() ?? property.PropertyType.GetGenericArguments()[0];
                        // make sure the resulting list exists.
                        var toList = (property.PropertyType.IsArray ? null : (IList)property.GetValue(to)) ?? (IList)Activator.CreateInstance(property.PropertyType.IsArray ? typeof(List<>).MakeGenericType(elementType) : property.PropertyType);
                        // for each element in the fromList
                        if (fromList != null) foreach (var fromListItem in fromList)
                        {
                            // This aint pretty.
                            toList.Add( ConvertToValidatable( fromListItem, Activator.CreateInstance( elementType ) ) );
                        };
                        if (property.PropertyType.IsArray)
                        {
                            var array = Array.CreateInstance(elementType, toList.Count);
                            toList.CopyTo(array, 0);
                            toList = array;
                        }
                        property.SetValue(to, toList);
                    }
                    // other cases, attempt to convert it.
                    else
                    {
                        // A null source value gives a default-constructed target object, because a
                        // null source converts to the untouched new instance.
                        property.SetValue(to, ConvertToValidatable(propertyInfo.GetValue(from), Activator.CreateInstance(property.PropertyType)));
                    }
                }
            }
            // Target properties with no same-named writable source property keep whatever values
            // they already had.
            return to;
        }

        /// <summary>
        /// Converts to validatable.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="from">From.</param>
        /// <returns>T.</returns>
        public static T ConvertToValidatable<T>(object from) where T : new()
        {
            // A null source returns a new, default T.
            return (T) ConvertToValidatable(from, new T());
        }

    }
}
