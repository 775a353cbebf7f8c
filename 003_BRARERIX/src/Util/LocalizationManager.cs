using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Util
{
    /// <summary>
    /// Applies localized texts from <see cref="Resource"/> to controls and to menu items held in
    /// fields. A key that the resource lacks leaves the text as it was.
    /// </summary>
    public static class LocalizationManager
    {
        public static ResourceManager Resource { get; set; }

        /// <summary>
        /// Sets the text of the control from the key "Type_Type" and of each control inside it from
        /// "Type_childName", where Type is the given control's type name.
        /// </summary>
        public static void UpdateControl( Control control )
        {
            string prefix = control.GetType().Name;
            SetText( control, prefix + "_" + prefix );
            UpdateChildren( control, prefix );
        }

        private static void UpdateChildren( Control parent, string prefix )
        {
            foreach ( Control child in parent.Controls )
            {
                SetText( child, prefix + "_" + child.Name );
                UpdateChildren( child, prefix );
            }
        }

        private static void SetText( Control control, string key )
        {
            string text = Resource?.GetString( key );
            if ( text != null )
                control.Text = text;
        }

        /// <summary>
        /// Sets the Text property of each object held in a field of the given object from the key
        /// "prefix_fieldName".
        /// </summary>
        public static void UpdateFields( string prefix, object obj )
        {
            foreach ( FieldInfo field in obj.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) )
            {
                object item = field.GetValue( obj );
                PropertyInfo textProperty = item?.GetType().GetProperty( "Text", typeof( string ) );
                string text = Resource?.GetString( prefix + "_" + field.Name );
                if ( textProperty != null && textProperty.CanWrite && text != null )
                    textProperty.SetValue( item, text, null );
            }
        }
    }
}
