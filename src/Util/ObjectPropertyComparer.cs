using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace Cytera.Mesa.Util
{
    /// <summary>
    /// Implements IComparer to do object property comparisons for sorting.
    /// Note: this implementation does not support "hidden" properties.
    /// </summary>
    public class ObjectPropertyComparer
        : System.Collections.IComparer
    {
        private string _PropertyName;
        private System.Collections.IComparer _PropertyComparer;
        
        //==========================================================================
        // CONSTRUCTORS
        //==========================================================================
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="propertyName">Name of property to use for comparison.</param>
        /// <param name="propertyComparer">IComparer which implements comparison for property.
        /// If null, the default IComparer will be used.</param>
        public ObjectPropertyComparer(
            string propertyName,
            IComparer propertyComparer
        )
        {
            _PropertyName   = propertyName;
            
            if (propertyComparer == null)
            {
                // The default comparer follows IComparable on the property values, orders null
                // first, and throws when values do not implement it.
                propertyComparer = System.Collections.Comparer.Default;
            }
            
            _PropertyComparer       = propertyComparer;
        }
        
        //==========================================================================
        // PROPERTIES
        //==========================================================================

        /// <summary>
        /// Name of property to use for comparison.
        /// </summary>
        public string PropertyName
        {
            get { return _PropertyName; }
        }

        /// <summary>
        /// IComparer which implements comparison for property.
        /// </summary>
        public IComparer PropertyComparer
        {
            get { return _PropertyComparer; }
        }

        //==========================================================================
        // METHODS
        //==========================================================================
                   
        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than,
        /// equal to, or greater than the other. Equality is determined by looking at the
        /// values of the properties of the objects which match the PropertyName property
        /// of this instance. The properties are compared using the PropertyComparer
        /// property of this instance.
        /// </summary>
        ///
        public int Compare(object x, object y)
        {
            // Null objects sort before non-null objects.
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null && y != null)
            {
                return -1;
            }

            if (x != null && y == null)
            {
                return 1;
            }

            // A missing property or a null name gives null, so such objects sort with null values.
            // The lookup uses the public properties of each object's own runtime type, so x and y
            // may be of different types.
            object propertyValueX = GetPropertyValue(x, PropertyName);
            object propertyValueY = GetPropertyValue(y, PropertyName);

            return PropertyComparer.Compare(propertyValueX, propertyValueY);
        }
        
        private object GetPropertyValue(object obj, string propertyName)
        {
            if (obj == null || propertyName == null)
            {
                return null;
            }
            
            // GetProperty throws AmbiguousMatchException when the type has more than one property
            // with this name, for example when a hiding property exists.
            PropertyInfo propertyInfo = obj.GetType().GetProperty(propertyName);
            
            if (propertyInfo == null)
            {
                return null;
            }
            
            return propertyInfo.GetValue(obj, null);
        }
    }
}
