/*
 * Carries the index of a newly selected tab to handlers of TabChangedEventHandler; the index can
 * also be changed after construction.
 */
using System;
    namespace MISSync.UIBits
	{
		public class TabChangedEventArgs:EventArgs
		{
			private int tabIndex;
			public int TabIndex 
			{
				get 
				{
					return tabIndex;
				}
				set 
				{
					tabIndex = value;
				}
			}

			public TabChangedEventArgs(int selectedTabIndex)
			{
				 tabIndex = selectedTabIndex;
			}

		}
	public delegate void TabChangedEventHandler(object sender,TabChangedEventArgs e);
} 
