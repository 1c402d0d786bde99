using System;
using System.Collections;
using System.ComponentModel;

namespace BelneTra.Entrada
{
    /// <summary>
    /// Campos de una tabla. Each field appears as one property in a property grid, which re-reads
    /// them all after any change.
    /// </summary>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public class FieldCollection : CollectionBase, ICustomTypeDescriptor
    {
        public void Add(Field field)
        {
            this.List.Add(field);
        }

        public Field this[int index]
        {
            get
            {
                return (Field)(List[index]);
            }
        }

        #region Implementacion TypeDescriptor

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// The attribute filter is ignored, so every field is always listed.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Builds one descriptor per field on each call, so the grid always matches the list.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);
            for (int i = 0; i < this.List.Count; i++)
                pds.Add(new FieldCollectionPropertyDescriptor(this, i));
            return pds;
        }

        #endregion
    }
}
