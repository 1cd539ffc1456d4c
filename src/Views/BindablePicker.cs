using System.Collections;
using System.Collections.Generic;

using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Views
{
	/// <summary>
	/// DataBinding support for Picker.
    /// </summary>
    public class BindablePicker : Picker
    {
		/// <summary>
		/// Items holds each element's ToString text, not the element itself.
		/// </summary>
		public static BindableProperty ItemsSourceProperty = BindableProperty.Create<BindablePicker, IEnumerable>(o => o.ItemsSource, default(IEnumerable), BindingMode.TwoWay, propertyChanged: OnItemsSourceChanged);

		public static BindableProperty SelectedItemProperty = BindableProperty.Create<BindablePicker, object>(o => o.SelectedItem, null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

		public BindablePicker()
		{
			this.SelectedIndexChanged += this.OnSelectedIndexChanged;
		}

		/// <summary>
		/// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
		public IEnumerable ItemsSource
        {
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
        }

		/// <summary>
		/// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
		public object SelectedItem
        {
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
        }

		/// <summary>
		/// Called when items source has changed.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="oldvalue">Oldvalue.</param>
        /// <param name="newvalue">Newvalue.</param>
		private static void OnItemsSourceChanged(BindableObject bindable, IEnumerable oldvalue, IEnumerable newvalue)
		{
			var picker = bindable as BindablePicker;
			// Items are rebuilt on every change. A null source leaves the picker empty.
			picker.Items.Clear();

			if (newvalue != null)
			{
				foreach (var item in newvalue)
				{
					picker.Items.Add(item.ToString());
				}
			}
		}

		/// <summary>
		/// Raises the selected index changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="eventArgs">Event arguments.</param>
		private void OnSelectedIndexChanged(object sender, System.EventArgs eventArgs)
        {
			// An index of -1 (no selection) or one past the end of Items gives a null
			// SelectedItem.
			if (this.SelectedIndex < 0 || this.SelectedIndex > this.Items.Count - 1)
            { 
                this.SelectedItem = null;
            }
            else
            {
                // SelectedItem becomes the display string, not the source object, so a two-way
                // binding receives a string.
                this.SelectedItem = this.Items[this.SelectedIndex];
            }
        }

		/// <summary>
		/// Called when selected item has changed.
        /// </summary>
        /// <param name="bindable">Bindable.</param>
        /// <param name="oldvalue">Oldvalue.</param>
        /// <param name="newvalue">Newvalue.</param>
		private static void OnSelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
			var picker = bindable as BindablePicker;
			// A null selection leaves SelectedIndex as it is.
			if (newvalue != null)
			{
				// Matches by ToString text, and the first of any duplicate texts wins. No match
				// gives -1, which clears the selection.
				picker.SelectedIndex = picker.Items.IndexOf(newvalue.ToString());
			}
        }
    }
}
