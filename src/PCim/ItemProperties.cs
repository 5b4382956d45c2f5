using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace IXVEVO.Vision.HW.PCim
{
    /// <summary>
    /// One named property of a device.
    /// </summary>
    public class PropertyItem
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public PropertyItem(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// The ordered properties of a device.
    /// </summary>
    public class ItemProperties : List<PropertyItem>
    {
        public ItemProperties()
        {
        }

        /// <summary>
        /// One item per WMI property; a null value is stored as the text "null".
        /// </summary>
        public ItemProperties(ManagementObject inComing)
        {
            foreach (PropertyData property in inComing.Properties)
            {
                Add(new PropertyItem(property.Name, property.Value ?? "null"));
            }
        }

        /// <summary>
        /// Replaces the value of the item of that name, else appends the item.
        /// </summary>
        public void UpdateOrAdd(PropertyItem inComing)
        {
            int index = FindIndex(item => item.Name == inComing.Name);
            if (index < 0)
            {
                Add(inComing);
            }
            else
            {
                this[index].Value = inComing.Value;
            }
        }

        /// <summary>
        /// The value of the named property as text, "" when absent.
        /// </summary>
        public string GetValueByName(string name)
        {
            PropertyItem found = Find(item => item.Name == name);
            return found == null ? string.Empty : AsText(found.Value);
        }

        /// <summary>
        /// A value as text: "" for null, the elements of an array joined with commas.
        /// </summary>
        public static string AsText(object value)
        {
            var array = value as Array;
            if (array != null)
            {
                return string.Join(",", array.Cast<object>());
            }
            return value == null ? string.Empty : value.ToString();
        }
    }
}
