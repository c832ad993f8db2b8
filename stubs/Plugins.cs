// Stand-in of the CAD system's plug-in API (the real one cannot be had here): the plug-in base
// class and attributes, and the host's part of a run: fill the plug-in's data from the dialog's
// current values, create the plug-in, call DefineInput and Run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Dialog;

namespace Tekla.Structures.Plugins
{
    public abstract class PluginBase
    {
        public class InputDefinition
        {
            private readonly object input;
            public InputDefinition(Identifier id) { input = id; }
            public object GetInput() { return input; }
        }

        public abstract List<InputDefinition> DefineInput();
        public abstract bool Run(List<InputDefinition> Input);

        public bool IsDefaultValue(int value) { return value == int.MinValue; }
        public bool IsDefaultValue(double value) { return value == int.MinValue; }
        public bool IsDefaultValue(string value) { return value == ""; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public string Name { get; private set; }
        public PluginAttribute(string name) { Name = name; }
    }

    /// <summary>
    /// Names the type of the plug-in's dialog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public string Description { get; private set; }
        public PluginUserInterfaceAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public string AttributeName { get; private set; }
        public StructuresFieldAttribute(string attributeName) { AttributeName = attributeName; }
    }

    /// <summary>
    /// Stand-in only: what the host does when the plug-in runs.
    /// </summary>
    public static class PluginHost
    {
        /// <summary>
        /// The data of the plug-in's constructor, filled from the dialog's current values by its
        /// StructuresField keys; unset or unreadable keys get the unset marks.
        /// </summary>
        public static object CreateData(Type dataType)
        {
            object data = Activator.CreateInstance(dataType);
            foreach (FieldInfo field in dataType.GetFields())
            {
                var attribute = field.GetCustomAttribute<StructuresFieldAttribute>();
                if (attribute == null)
                    continue;
                string text;
                PluginFormBase.CurrentValues.TryGetValue(attribute.AttributeName, out text);
                int intValue;
                double doubleValue;
                if (field.FieldType == typeof(string))
                    field.SetValue(data, text ?? "");
                else if (field.FieldType == typeof(int))
                    field.SetValue(data, int.TryParse(text, out intValue) ? intValue : int.MinValue);
                else if (field.FieldType == typeof(double))
                    field.SetValue(data, double.TryParse((text ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue) ? doubleValue : int.MinValue);
            }
            return data;
        }

        public static bool Run(Type pluginType)
        {
            ConstructorInfo constructor = pluginType.GetConstructors().First(c => c.GetParameters().Length == 1);
            var plugin = (PluginBase)constructor.Invoke(new[] { CreateData(constructor.GetParameters()[0].ParameterType) });
            return plugin.Run(plugin.DefineInput());
        }
    }
}
