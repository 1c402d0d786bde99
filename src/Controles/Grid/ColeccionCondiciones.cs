/*
 * Holds a typed list of Condicion objects and shows them to property-browsing components as if
 * each item were a property. Add, AddRange, Remove and the read-only indexer all work through the
 * List that CollectionBase provides, and GetValues copies the items into an array. Most
 * ICustomTypeDescriptor members hand off to TypeDescriptor and ignore custom type descriptors.
 * GetProperties instead builds one DescriptorPropiedadesColeccionCondiciones per item, in list
 * order, and GetPropertyOwner answers with the collection itself.
 */
using System;

using System.Collections;

using System.ComponentModel;


namespace BelneTra.Controles.Grid
{
    #region Collections

    /// <summary>
    /// RefreshProperties.All makes a property browser query every property again when this value
    /// changes, so added or removed conditions appear.
    /// </summary>
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public class ColeccionCondiciones : CollectionBase, ICustomTypeDescriptor
    {
        public void Add(Condicion emp)
        {
            this.List.Add(emp);
        }

        /// <summary>
        /// A null range is ignored; the items are added one at a time in enumeration order.
        /// </summary>
        public void AddRange(ColeccionCondiciones Rango)
        {
            if (Rango != null)
            {
                foreach (Condicion Cond in Rango) this.List.Add(Cond);
            }

        }

        public void AddRange(Condicion[] Rango)
        {
            if (Rango != null)
            {
                for (int i = 0; i < Rango.Length; i++)
                    this.List.Add(Rango[i]);
            }
        }

        public void Remove(Condicion emp)
        {
            this.List.Remove(emp);
        }

        public Condicion this[int index]
        {
            get
            {
                // The cast assumes every item is a Condicion, which the typed Add and AddRange
                // methods keep true.
                return (Condicion)(List[index]);
            }
        }

        /// <summary>
        /// Returns a snapshot, so later adds or removes do not change it; on any exception it
        /// returns null rather than a partial array.
        /// </summary>
        public Condicion[] GetValues()
        {
            try
            {
                Condicion[] Valores = new Condicion[this.List.Count];
                for (int i = 0; i < this.List.Count; i++)
                    Valores[i] = (Condicion)this.List[i];

                return Valores;
            }
            catch (Exception)
            {

                return null;
            }
        }

        public bool Contains(Condicion X)
        {
            if (this.List == null || this.List.Count == 0)
                return false;

            // Matching uses Condicion.Equals, which compares references unless Condicion overrides
            // it.
            for (int i = 0; i < List.Count; i++)
                if (this.List[i].Equals(X))
                    return true;

            return false;
        }

        #region Implementacion TypeDescriptor



        public string GetClassName()
        {
            // Passing true skips any custom type descriptor, so these calls read the class's own
            // metadata instead of calling back into this implementation and recursing.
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
            // Returning the collection makes it the owner of every property descriptor, including
            // the per-condition ones.
            return this;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, so every condition is returned whatever attributes
            // are asked for.
            return GetProperties();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Create a collection object to hold property descriptors

            PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);

            // Iterate the list of conditions

            for (int i = 0; i < this.List.Count; i++)
            {
                // Create a property descriptor for the condition and add to the property descriptor collection

                DescriptorPropiedadesColeccionCondiciones pd = new DescriptorPropiedadesColeccionCondiciones(this, this[i]);

                // For example, with three conditions the browser shows three properties, each tied
                // to the item at its index.
                pds.Add(pd);
            }

            return pds;
        }

        #endregion


    }

    #endregion
}
