/*
 * Filters a collection as the user types. Whenever the text or ItemsSource changes, ApplyFilter
 * takes the collection's default view, installs the Filter predicate on it and refreshes it. The
 * predicate receives only each item, not the text, so any matching against the typed text has to
 * use state the predicate already holds. HintText is only stored here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;



namespace DalriRen.CustomControls
{
    /// <summary>
    /// TextBox that reapplies Filter to the default view of ItemsSource on every text or ItemsSource
    /// change.
    /// </summary>
    public class SearchBox : TextBox
    {

        /// <summary>
        /// The change callback casts with as, so on any object other than a SearchBox it does
        /// nothing. On a SearchBox, assigning a new collection filters it right away.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty= DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(SearchBox), new PropertyMetadata(null, (d, e) => (d as SearchBox)?.ApplyFilter()));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        // Filter property
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(Predicate<object>), typeof(SearchBox), new PropertyMetadata(null));
         
        /// <summary>
        /// Filter has no change callback, so a new predicate takes effect only at the next text or
        /// ItemsSource change.
        /// </summary>
        public Predicate<object> Filter
        {
            get { return (Predicate<object>)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText", typeof(string), typeof(SearchBox), new PropertyMetadata(""));
         
        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // Nothing runs until both are set; a new ItemsSource is filtered by the current text.
            if (Filter != null && ItemsSource != null)
            {
                // GetDefaultView returns the view shared for this collection, so other controls
                // bound to the same collection through its default view show the same filtering.
                ICollectionView cv = CollectionViewSource.GetDefaultView(ItemsSource);
                cv.Filter = Filter;
                // Refresh makes the view run the predicate over every item again. A text change
                // needs this because the predicate object may be the same one as before.
                cv.Refresh();
            }
        }
    }
}
