using System;
using System.Drawing.Design;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using BelneTra.Controles.Grid;
using System.ComponentModel;



namespace BelneTra.Controles.Grid
{
    /// <summary>
    /// Summary description for ColeccionCondicionesMarcado.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public class ColeccionCondicionesMarcado : System.Collections.CollectionBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// Adds a parameter to the collection.
        /// </summary>
        public void Add(CondicionMarcado emp)
        {
           
            // There is no duplicate check, so the same condition can be added twice and then shows
            // twice in the grid.
            List.Add(emp);
           
           
          
        }
        

        /// <summary>
        /// Adds a range of parameters to the collection.
        /// </summary>
        public void AddRange(ColeccionCondicionesMarcado Rango)
        {
            
            // A null range is ignored rather than throwing.
            if(Rango!=null)
            {
                foreach(CondicionMarcado emp in Rango)
                    List.Add(emp);

            }
        }


        /// <summary>
        /// Adds a range of parameters to the collection.
        /// </summary>
        public void AddRange(CondicionMarcado[] Rango)
        {
            if(Rango!=null)
            {
                for(int i=0;i<Rango.Length;i++)
                    List.Add(Rango[i]);

            }
        }


        /// <summary>
        /// Removes a specified parameter from the collection.
        /// </summary>
        public void Remove(CondicionMarcado emp)
        {
           
            List.Remove(emp);
          
        }


        /// <summary>
        /// Allows access to collection items by passing an index.
        /// </summary>
        public CondicionMarcado this[int index]
        {
            get
            {
               
                // The indexer is read-only. An index outside 0..Count-1 throws
                // ArgumentOutOfRangeException.
                return (CondicionMarcado)List[index];
            }
        }

        /// <summary>
        /// Returns a value array of all parameters in the collection.
        /// </summary>
        public CondicionMarcado[] GetValues()
        {
            try
            {
                CondicionMarcado[] Valores = new CondicionMarcado[List.Count];

                for(int i=0;i<List.Count;i++)
                    Valores[i] = (CondicionMarcado)List[i];

                return Valores;
            }
            catch(Exception) 
            {
                // If any element fails the cast, this returns null instead of throwing. An empty
                // collection gives a zero-length array, not null.
                return null;
            }
        }
       

        /// <summary>
        /// Determines if a specified item exists in the collection.
        /// </summary>
        public bool Contains(CondicionMarcado X)
        {
            if(List==null)return false;
            if(List.Count==0)return false;
            // Matching uses the stored item's Equals, so it follows CondicionMarcado's own
            // equality if that type defines one.
            for(int i=0;i<List.Count;i++)
                if(List[i].Equals(X))return true;

            return false;
        }

        /// <summary>
        /// Each TypeDescriptor call passes true so it takes the default description and does not
        /// call back into this ICustomTypeDescriptor, which would recurse without end.
        /// </summary>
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

        /// <summary>
        /// Every descriptor is owned by the collection itself, not by the item it shows.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// The attribute filter is ignored; every caller gets the same full set.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }


        /// <summary>
        /// Each condition becomes its own property, so a property grid shows one row per item, in
        /// list order. The set is rebuilt on every call, so it follows adds and removes.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);
            
            // por cada condición de la colección....
            for (int i = 0; i < this.List.Count; i++)
            {
                // creamos un PropertyDescriptor que contenga la condición
                DescriptorPropiedadesColeccionCondicionesMarcado pd = new DescriptorPropiedadesColeccionCondicionesMarcado(this, this[i]);

                pds.Add(pd);
            }

            return pds;
        }
    }
   
}
