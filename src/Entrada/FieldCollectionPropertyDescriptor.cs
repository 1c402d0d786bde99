/*
 * Exposes one element of a FieldCollection as a property, so code that lists properties through
 * descriptors can show each field by position. Each descriptor keeps the collection and an index.
 * Every getter reads collection[index] when it is called, so it reflects whatever field sits at
 * that position at that moment.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace BelneTra.Entrada
{
    /// <summary>
    /// Descriptor de propiedad para un campo de una coleccion de campos.
    /// </summary>
    public class FieldCollectionPropertyDescriptor : PropertyDescriptor
    {

        FieldCollection collection = null;
        int index = -1;

        /// <summary>
        /// The base name is "#" plus the index, for example "#3" for index 3, the same text that
        /// Name returns.
        /// </summary>
        public FieldCollectionPropertyDescriptor(FieldCollection coll, int idx):
            base("#" + idx.ToString(), null)
        {
            this.collection = coll;
            this.index = idx; 
        }

        #region Class Members

        public override AttributeCollection Attributes
        {
            get {
                // The descriptor carries no attributes; an empty collection is returned on each
                // call.
                return new AttributeCollection(null);
            }
        }


        public override bool CanResetValue(object component)
        {
            return true;
        }


        public override Type ComponentType 
        {
            get {
                // The component type is the runtime type of the collection, not of the field.
                return this.collection.GetType();
            }
        }

        public override string DisplayName
        {
            get 
            {
                Field f = collection[index];

                // Example: a field "Total" of type Flotante with length 10 shows as "Total
                // Flotante(10)".
                return f.Name + " " + f.FieldType.ToString() + "(" + f.Length.ToString() + ")";
            }
        }

        public override string Description
        {
            get {

                // Description joins name, type and length with bare commas, for example
                // "Total,Flotante,10".
                Field f = collection[index];

                StringBuilder sb = new StringBuilder();
                sb.Append(f.Name);
                sb.Append(",");
                sb.Append(f.FieldType.ToString());
                sb.Append(",");
                sb.Append(f.Length.ToString());

                return sb.ToString();
            }
        }

        public override object GetValue(object component)
        {
            // Ignores the component argument and returns the Field object at the index itself.
            return this.collection[index];
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "#" + index.ToString(); }
        }

        public override Type PropertyType
        {
            // PropertyType is the runtime type of the Field object stored at the index.
            get { return this.collection[index].GetType();}
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        /// <summary>
        /// The body is empty, so assigning a value leaves the collection unchanged, as ResetValue
        /// does too.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }

        #endregion
    }

}
