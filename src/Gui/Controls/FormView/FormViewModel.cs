/*
 * Holds a form's elements and its view settings, and raises an event when any of them changes.
 * Elements join and leave through ElementCollection, which binds each one to this model: the
 * element gets the model, and the model follows its ActiveChanged to keep ActiveElement in step.
 * The property setters raise their events only when the value actually changes. ElementComparer
 * reads the model's categories, sort order and element order to sort the elements for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cytera.Mesa.Gui.Controls.FormView
{
    /// <summary>
    /// The elements of one form: which one is active (at most one, following each element's
    /// ActiveChanged), whether the form is read-only, and how the elements are sorted and grouped
    /// into categories. Elements are added and removed through Elements.
    /// </summary>
    public class FormViewModel
    {
        private ElementCollection _Elements;
        private IFormViewElement _ActiveElement;
        private bool _ReadOnly;
        private SortOrder _SortOrder = SortOrder.Ascending;
        private string _CategoryAttribute;
        private string _DefaultCategory = "";

        public FormViewModel()
        {
            _Elements = new ElementCollection(this);
        }

        #region Properties

        public ElementCollection Elements
        {
            get { return _Elements; }
        }

        /// <summary>
        /// Setting it deactivates the element that was active and activates the new one.
        /// </summary>
        public IFormViewElement ActiveElement
        {
            get { return _ActiveElement; }
            set
            {
                // Setting the same value does nothing, which also ends the round trip when an
                // element's ActiveChanged calls back with the element just set.
                if (_ActiveElement == value)
                    return;
                IFormViewElement oldActiveElement = _ActiveElement;
                // The field changes before either element is toggled. An ActiveChanged raised by
                // the old element going inactive reaches Element_ActiveChanged, which finds it is
                // no longer ActiveElement and does nothing. One raised by the new element finds it
                // already set.
                _ActiveElement = value;
                if (oldActiveElement != null)
                    oldActiveElement.Active = false;
                if (value != null)
                    value.Active = true;
            }
        }

        public bool ReadOnly
        {
            get { return _ReadOnly; }
            set
            {
                // Events fire only on a real change; setting the same value twice raises nothing.
                // The other setters follow the same rule.
                if (_ReadOnly != value)
                {
                    _ReadOnly = value;
                    OnEvent(ReadOnlyChanged);
                }
            }
        }

        public SortOrder SortOrder
        {
            get { return _SortOrder; }
            set
            {
                if (_SortOrder != value)
                {
                    _SortOrder = value;
                    OnEvent(SortOrderChanged);
                }
            }
        }

        /// <summary>
        /// The element attribute whose value names an element's category; null for no categories.
        /// </summary>
        public string CategoryAttribute
        {
            get { return _CategoryAttribute; }
            set
            {
                // Compared by string value. GetElementCategory reads this on every call, so
                // changing it regroups every element.
                if (_CategoryAttribute != value)
                {
                    _CategoryAttribute = value;
                    OnEvent(CategoryAttributeChanged);
                }
            }
        }

        /// <summary>
        /// The category of elements without a value for the category attribute.
        /// </summary>
        public string DefaultCategory
        {
            get { return _DefaultCategory; }
            set
            {
                if (_DefaultCategory != value)
                {
                    _DefaultCategory = value;
                    OnEvent(DefaultCategoryChanged);
                }
            }
        }

        #endregion

        #region Events

        public event FormViewElementEventHandler ElementAdded;
        public event FormViewElementEventHandler ElementRemoved;
        public event FormViewElementRangeEventHandler ElementRangeAdded;
        public event FormViewElementRangeEventHandler ElementRangeRemoved;
        public event FormViewElementRangeEventHandler ElementInfoUpdated;
        public event EventHandler BeforeElementsCleared;
        public event EventHandler SortOrderChanged;
        public event EventHandler ReadOnlyChanged;
        public event EventHandler CategoryAttributeChanged;
        public event EventHandler DefaultCategoryChanged;

        #endregion

        public string GetElementCategory(IFormViewElement element)
        {
            // With no category attribute, every element falls into DefaultCategory. Otherwise an
            // element lacking the attribute does too. With attribute Category, an element whose
            // value is Person gets Person, and one with no value gets DefaultCategory.
            string category = (CategoryAttribute == null) ? null : element.GetAttributeValue(CategoryAttribute);
            return category ?? DefaultCategory;
        }

        private void OnEvent(EventHandler handler)
        {
            // The event's delegate is passed in by value, so an event with no subscribers raises
            // nothing.
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Bind(IFormViewElement element)
        {
            // The model is set before the subscription. An element that arrives active takes over
            // ActiveElement, which deactivates the previous one through the setter.
            element.FormViewModel = this;
            element.ActiveChanged += new EventHandler(Element_ActiveChanged);
            if (element.Active)
                ActiveElement = element;
        }

        private void Unbind(IFormViewElement element)
        {
            // ActiveElement is cleared while the model still listens, so the resulting
            // Element_ActiveChanged finds ActiveElement already null and does nothing.
            if (element == ActiveElement)
                ActiveElement = null;
            // A new delegate for the same method on this model compares equal, so it removes the
            // one that Bind added.
            element.ActiveChanged -= new EventHandler(Element_ActiveChanged);
            element.FormViewModel = null;
        }

        /// <summary>
        /// Keeps ActiveElement in step when an element changes its own Active; an element going
        /// inactive clears ActiveElement only if it was the active one.
        /// </summary>
        private void Element_ActiveChanged(object sender, EventArgs e)
        {
            IFormViewElement element = (IFormViewElement)sender;
            if (element.Active)
                ActiveElement = element;
            else if (element == ActiveElement)
                ActiveElement = null;
        }

        /// <summary>
        /// The elements of the model, in the order they were added.
        /// </summary>
        public class ElementCollection : IEnumerable<IFormViewElement>
        {
            private FormViewModel _Model;
            /// <summary>
            /// Insertion order is kept; ElementComparer's SortOrder.None case sorts by these
            /// indexes.
            /// </summary>
            private List<IFormViewElement> _List = new List<IFormViewElement>();

            internal ElementCollection(FormViewModel model)
            {
                _Model = model;
            }

            public int Count
            {
                get { return _List.Count; }
            }

            public IFormViewElement this[int index]
            {
                get { return _List[index]; }
            }

            public int IndexOf(IFormViewElement element)
            {
                return _List.IndexOf(element);
            }

            public void Add(IFormViewElement element)
            {
                // The element is listed before binding, so it is in the collection by the time
                // ElementAdded handlers run. Duplicates are not checked.
                _List.Add(element);
                _Model.Bind(element);
                if (_Model.ElementAdded != null)
                    _Model.ElementAdded(_Model, new FormViewElementEventArgs(element));
            }

            public void AddRange(IFormViewElement[] elements)
            {
                // All elements are listed first, then bound in order, then one ElementRangeAdded
                // is raised, and no ElementAdded fires. If several arrive active, the last one
                // ends as ActiveElement.
                _List.AddRange(elements);
                foreach (IFormViewElement element in elements)
                    _Model.Bind(element);
                if (_Model.ElementRangeAdded != null)
                    _Model.ElementRangeAdded(_Model, new FormViewElementRangeEventArgs(elements));
            }

            public void Remove(IFormViewElement element)
            {
                // An element not in the list is neither unbound nor reported.
                if (!_List.Remove(element))
                    return;
                _Model.Unbind(element);
                if (_Model.ElementRemoved != null)
                    _Model.ElementRemoved(_Model, new FormViewElementEventArgs(element));
            }

            public void RemoveRange(IFormViewElement[] elements)
            {
                // Removes and unbinds each element in turn, then raises a single
                // ElementRangeRemoved with the array as given.
                foreach (IFormViewElement element in elements)
                {
                    _List.Remove(element);
                    _Model.Unbind(element);
                }
                if (_Model.ElementRangeRemoved != null)
                    _Model.ElementRangeRemoved(_Model, new FormViewElementRangeEventArgs(elements));
            }

            /// <summary>
            /// BeforeElementsCleared is raised while the elements are still listed.
            /// </summary>
            public void Clear()
            {
                // Raises no ElementRemoved or range event; after BeforeElementsCleared, each
                // element is unbound and then the list is emptied.
                _Model.OnEvent(_Model.BeforeElementsCleared);
                foreach (IFormViewElement element in _List)
                    _Model.Unbind(element);
                _List.Clear();
            }

            public IEnumerator<IFormViewElement> GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }
        }

        /// <summary>
        /// Orders elements by category (when asked), then by name in the direction of the model's
        /// SortOrder; with SortOrder.None the model's own order is kept within a category.
        /// </summary>
        public class ElementComparer : IComparer
        {
            private FormViewModel _Model;
            private bool _UseCategories;

            public ElementComparer(FormViewModel model, bool useCategories)
            {
                _Model = model;
                _UseCategories = useCategories;
            }

            public int Compare(object x, object y)
            {
                // Both arguments must be IFormViewElement, or the cast throws.
                IFormViewElement elementX = (IFormViewElement)x;
                IFormViewElement elementY = (IFormViewElement)y;
                int comparison = 0;
                if (_UseCategories)
                    comparison = string.Compare(_Model.GetElementCategory(elementX), _Model.GetElementCategory(elementY), StringComparison.CurrentCulture);
                if (comparison == 0)
                {
                    if (_Model.SortOrder == SortOrder.None)
                        return _Model.Elements.IndexOf(elementX).CompareTo(_Model.Elements.IndexOf(elementY));
                    comparison = string.Compare(elementX.Name, elementY.Name, StringComparison.CurrentCulture);
                }
                // Descending negates the whole result, the category part included, which gives
                // Person before Files before Address.
                return (_Model.SortOrder == SortOrder.Descending) ? -comparison : comparison;
            }
        }
    }
}
