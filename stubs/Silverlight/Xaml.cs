// Stands in for the phone's Silverlight runtime: its XAML reader, behind Application.LoadComponent
// and PhoneApplicationFrame.Navigate. Layout and appearance that the stand-in does not model
// (attached properties, theme resources, properties the types lack) are passed over.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The XAML file at "/Assembly;component/File.xaml", or at "/File.xaml" in the given assembly.
        internal static XElement Read(Assembly assembly, Uri uri)
        {
            var path = uri.OriginalString.TrimStart('/');
            var component = path.IndexOf(";component/");
            if (component >= 0)
            {
                assembly = Assembly.Load(path.Substring(0, component));
                path = path.Substring(component + ";component/".Length);
            }
            using var stream = assembly.GetManifestResourceStream(path) ?? throw new InvalidOperationException("No XAML file " + uri);
            return XElement.Load(stream);
        }

        // Sets the target's properties and events from the element, and adds its children.
        internal static void Fill(object target, XElement element, object root)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes())
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)root).Names[attribute.Value] = target;
                    name = "Name";
                }
                else if (attribute.Name.Namespace != XNamespace.None || name.Contains('.') || attribute.Value.StartsWith("{"))
                    continue;
                var hooked = type.GetEvent(name);
                if (hooked != null)
                    hooked.AddEventHandler(target, Delegate.CreateDelegate(hooked.EventHandlerType, root, attribute.Value));
                else if (type.GetProperty(name) is { CanWrite: true } property)
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    Add(target, Create(child, root));
                    continue;
                }
                var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property?.GetValue(target) is IList list)
                    foreach (var item in child.Elements())
                        list.Add(Create(item, root));
                else if (property != null)
                    property.SetValue(target, Create(child.Elements().First(), root));
            }
        }

        private static object Create(XElement element, object root)
        {
            var ns = element.Name.NamespaceName;
            // The assembly= part of a clr-namespace is ignored, and every type is looked up in the
            // stub's own assembly, where Silverlight loads the named assembly.
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : new[] { "System.Windows", "System.Windows.Controls" };
            var type = namespaces.Select(n => typeof(Xaml).Assembly.GetType(n + "." + element.Name.LocalName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("No type for XAML element " + element.Name);
            var item = Activator.CreateInstance(type);
            Fill(item, element, root);
            return item;
        }

        // A child element goes to a panel's Children, an items control's Items, a bar's Buttons, else Content.
        private static void Add(object parent, object child)
        {
            var type = parent.GetType();
            var list = new[] { "Children", "Items", "Buttons" }.Select(n => type.GetProperty(n)?.GetValue(parent)).OfType<IList>().FirstOrDefault();
            if (list != null)
                list.Add(child);
            else
                type.GetProperty("Content").SetValue(parent, child);
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Text is converted with ChangeType and Enum.Parse, not with Silverlight's XAML type
            // converters.
            return type.IsEnum ? Enum.Parse(type, text) : type == typeof(object) ? text : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
