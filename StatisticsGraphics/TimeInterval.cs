/*
 * Provides a small form that lets the user tick which years, months, days, weekdays, hours or
 * height bands are included, with an "All" entry at the top of a checked list. Each constructor
 * copies one selection list, stores the matching callback and sets m_type, which every handler
 * switches on. On load the list box gets "All" followed by one labelled item per list entry,
 * ticked from the copied values. Ticking items edits only the copy, and the static flags in
 * CheckAllCascade keep "All" in step with the other items. Save hands the edited copy to the
 * stored callback and Cancel drops it; every close re-enables the form held in m_form, which the
 * caller must set before the picker closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace StatisticsGraphics
{
	/// <summary>
	/// The dimension a TimeInterval picks values for.
	/// </summary>
	public enum TimeType { year, month, day, dow, hour, height }

	/// <summary>
	/// The guards of TimeInterval's "all" cascade, shared by every picker.
	/// </summary>
	internal static class CheckAllCascade
	{
		/// <summary>
		/// Set while a user-driven untick of "All" is clearing the other items; the first nested
		/// ItemCheck that reaches the untick branch sees it, skips unticking "All" and clears it.
		/// </summary>
		internal static bool uncheckingAll;
		/// <summary>
		/// Set while a user-driven tick of "All" is ticking the other items; the first nested
		/// ItemCheck that reaches the completing-tick branch clears it instead of ticking "All".
		/// </summary>
		internal static bool checkingAll;
	}

	/// <summary>
	/// Dialog that edits a copy of one selection list; the list box shows "All" at index 0 and
	/// entry i of the list at index i + 1.
	/// </summary>
	public class TimeInterval : Form
	{
    
		public System.Windows.Forms.CheckedListBox timeCheckedListBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button saveButton;
    /// <summary>
    /// Form re-enabled by Cancel, Save and FormClosing; no constructor assigns it, so it must be
    /// set before the picker can close.
    /// </summary>
    public Form m_form;
    /// <summary>
    /// Years shown in the list; the item text is the year value itself, which ItemCheck searches
    /// for.
    /// </summary>
    public ArrayList m_years;
    /// <summary>
    /// Tick flags as bools, kept at the same index as the year they belong to.
    /// </summary>
    public ArrayList m_yearsCheck;
    /// <summary>
    /// Slot i holds 1 when item i + 1 is ticked and 0 otherwise; a value that is neither shows
    /// unticked yet does not stop "All" from starting ticked.
    /// </summary>
    public ArrayList m_months;
    public ArrayList m_days;
    public ArrayList m_dows;
    public ArrayList m_hours;
    public ArrayList m_heights;
    /// <summary>
    /// Selects which list, labels and callback every handler uses.
    /// </summary>
    public TimeType m_type;
    /// <summary>
    /// Callbacks given the edited list on Save; each constructor sets only the one matching m_type.
    /// </summary>
    public UpdateYears upYears;
    public UpdateMonths upMonths;
    public UpdateDays upDays;
    public UpdateDows upDows;
    public UpdateHours upHours;
    public UpdateHeights upHeights;
		/// <summary>
		/// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

		/// <summary>
		/// Creates the controls with the lists and callbacks shown below set to null and m_type
		/// left at its default, year.
		/// </summary>
		public TimeInterval()
		{
      // Set only after every step succeeds, so any exception leaves it false and the finally block
      // disposes the half-built form.
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        m_days = null;
        m_dows = null;
        m_hours = null;
        m_years = null;
        m_months = null;
        m_yearsCheck = null;
        upYears = null;
        upMonths = null;
        upDays = null;
        upDows = null;
        upHours = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }
		}

    /// <summary>
    /// Height picker: copies exactly the first 27 entries, one per band from intToHeights; a
    /// shorter list throws from the indexer and later entries are ignored.
    /// </summary>
    public TimeInterval(ArrayList _heights, UpdateHeights _upHeights)
		{
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        // A new list, so ticking items replaces slots in this copy, and the caller's list only
        // changes through upHeights on Save.
        m_heights = new ArrayList(27);
        for (int i = 0; i < 27; i++)
        {
          m_heights.Add(_heights[i]);
        }
        upHeights = _upHeights;
        m_type = TimeType.height;
        m_years = null;
        m_months = null;
        m_days = null;
        m_dows = null;
        m_yearsCheck = null;
        upYears = null;
        upMonths = null;
        upDays = null;
        upDows = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }

		}

    /// <summary>
    /// Hour picker: copies the first 24 entries, one per hour starting at hour 0.
    /// </summary>
    public TimeInterval(ArrayList _hours, UpdateHours _upHours)
		{
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        m_hours = new ArrayList(24);
        for (int i = 0; i < 24; i++)
        {
          m_hours.Add(_hours[i]);
        }
        upHours = _upHours;
        m_type = TimeType.hour;
        m_years = null;
        m_months = null;
        m_days = null;
        m_dows = null;
        m_yearsCheck = null;
        upYears = null;
        upMonths = null;
        upDays = null;
        upDows = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }

		}

    /// <summary>
    /// Weekday picker: copies the first 7 entries; slot 0 is labelled Monday and slot 6 Sunday by
    /// intToWeek.
    /// </summary>
    public TimeInterval(ArrayList _dows, UpdateDows _upDows)
		{
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        m_dows = new ArrayList(7);
        for (int i = 0; i < 7; i++)
        {
          m_dows.Add(_dows[i]);
        }
        upDows = _upDows;
        m_type = TimeType.dow;
        m_years = null;
        m_months = null;
        m_days = null;
        m_hours = null;
        m_yearsCheck = null;
        upYears = null;
        upMonths = null;
        upDays = null;
        upHours = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }

		}

    /// <summary>
    /// Day picker: copies the first 31 entries, labelled 1 to 31.
    /// </summary>
    public TimeInterval(ArrayList _days, UpdateDays _upDays)
		{
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        m_days = new ArrayList(31);
        for (int i = 0; i < 31; i++)
        {
          m_days.Add(_days[i]);
        }
        upDays = _upDays;
        m_type = TimeType.day;
        m_years = null;
        m_months = null;
        m_dows = null;
        m_hours = null;
        m_yearsCheck = null;
        upYears = null;
        upMonths = null;
        upDows = null;
        upHours = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }

		}

    /// <summary>
    /// Month picker: copies the first 12 entries, with January at slot 0.
    /// </summary>
    public TimeInterval(ArrayList _months, UpdateMonths _upMonths)
		{
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        m_months = new ArrayList(12);
        for (int i = 0; i < 12; i++)
        {
          m_months.Add(_months[i]);
        }
        upMonths = _upMonths;
        m_type = TimeType.month;
        m_years = null;
        m_days = null;
        m_dows = null;
        m_hours = null;
        m_yearsCheck = null;
        upYears = null;
        upDays = null;
        upDows = null;
        upHours = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }

		}

		/// <summary>
		/// Year picker: copies every year with the tick flag at the same index, so _yearsCheck
		/// needs at least _years.Count entries; an empty _years gives a list with only "All".
		/// </summary>
		public TimeInterval(ArrayList _years, ArrayList _yearsCheck, UpdateYears _upYears)
		{
      bool constructorSucceded = false;
			//
			// Required for Windows Form Designer support
			//
      try
      {
        InitializeComponent();
        m_years = new ArrayList();
        m_yearsCheck = new ArrayList();
        for (int i = 0; i < _years.Count; i++)
        {
          m_years.Add(_years[i]);
          m_yearsCheck.Add(_yearsCheck[i]);
        }
        upYears = _upYears;
        m_type = TimeType.year;
        m_days = null;
        m_dows = null;
        m_hours = null;
        m_months = null;
        upMonths = null;
        upDays = null;
        upDows = null;
        upHours = null;
        constructorSucceded = true;
      }

      finally
      {
        if( !constructorSucceded )
        {
          // This is called only if an exception has occurred inside the constructor.
          base.Dispose(true);
        }
      }

		}

    /// <summary>
    /// Disposes the designer container when one exists; InitializeComponent here does not create
    /// one.
    /// </summary>
    private void DisposeComponents()
    {
      if(components != null)
      {
        components.Dispose();
      }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeInterval));
      this.timeCheckedListBox = new System.Windows.Forms.CheckedListBox();
      this.cancelButton = new System.Windows.Forms.Button();
      this.saveButton = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // timeCheckedListBox
      // 
      resources.ApplyResources(this.timeCheckedListBox, "timeCheckedListBox");
      this.timeCheckedListBox.FormattingEnabled = true;
      this.timeCheckedListBox.Name = "timeCheckedListBox";
      this.timeCheckedListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.timeCheckedListBox_ItemCheck);
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // saveButton
      // 
      resources.ApplyResources(this.saveButton, "saveButton");
      this.saveButton.Name = "saveButton";
      this.saveButton.UseVisualStyleBackColor = true;
      this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
      // 
      // TimeInterval
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.saveButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.timeCheckedListBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "TimeInterval";
      this.ShowIcon = false;
      this.Load += new System.EventHandler(this.TimeInterval_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TimeInterval_FormClosing);
      this.ResumeLayout(false);

    }
    #endregion

		/// <summary>
		/// Runs before the item's new state is applied, so CheckedIndices still shows the old state
		/// throughout. Only a change to item 0 while it is the selected item cascades to the
		/// others; a change to item 0 while another item is selected matches no branch and does
		/// nothing more.
		/// </summary>
		private void timeCheckedListBox_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if (timeCheckedListBox.SelectedIndex == 0 && e.NewValue == CheckState.Unchecked && e.Index == 0)
			{
				// Raised before the loop so a nested ItemCheck from the loop does not untick "All"
				// again.
				CheckAllCascade.uncheckingAll = true;
				// Starts at 1 to skip "All"; each SetItemChecked raises ItemCheck for that item,
				// which also updates the backing list.
				for (int i = 1; i < timeCheckedListBox.Items.Count; i++)
				{					
					timeCheckedListBox.SetItemChecked(i, false);
				}
			}
			else if (timeCheckedListBox.SelectedIndex == 0 && e.NewValue == CheckState.Checked && e.Index == 0)
			{
				// Raised before the loop so a nested ItemCheck from the loop does not tick "All"
				// again.
				CheckAllCascade.checkingAll = true;
				for (int i = 1; i < timeCheckedListBox.Items.Count; i++)
				{					
					timeCheckedListBox.SetItemChecked(i, true);
				}
			}
			else if (e.Index != 0)
			{
				// Unticking any item while "All" is ticked also unticks "All", unless the flag
				// shows the change came from the cascade.
				if (timeCheckedListBox.CheckedIndices.Contains(0) == true && e.NewValue == CheckState.Unchecked)
				{
					if(CheckAllCascade.uncheckingAll == false)
						timeCheckedListBox.SetItemChecked(0, false);
					else
						CheckAllCascade.uncheckingAll = false;
				}
				else if (timeCheckedListBox.CheckedIndices.Contains(0) == false && e.NewValue == CheckState.Checked && timeCheckedListBox.CheckedIndices.Count == (timeCheckedListBox.Items.Count - 2))
				{
					// Reached when this tick completes the set: with "All" unticked and the old
					// state counted, Count - 2 ticked items means every item but "All" and this
					// one is ticked. For 12 months the list has 13 items, so 11 ticked months plus
					// this one ticks "All" as well.
					if(CheckAllCascade.checkingAll == false)
						timeCheckedListBox.SetItemChecked(0, true);
					else
						CheckAllCascade.checkingAll = false;
				}
				// The backing list is updated for every item other than "All", whether the change
				// came from a click or a cascade.
				if (m_type == TimeType.year)
				{
					// Years are matched by value, not position; the first equal year gets the new
					// flag, and no match changes nothing.
					int item = (int)timeCheckedListBox.Items[e.Index];
					for (int i = 0; i < m_years.Count; i++)
					{
						if ((int)m_years[i] == item)
						{
							m_yearsCheck[i] = e.NewValue == CheckState.Checked;
							break;
						}
					}
				}
				else if (m_type == TimeType.month)
				{
					// The minus one skips "All" at index 0; ticking item 3 (March) sets
					// m_months[2] to 1.
					int index = e.Index;
					if (e.NewValue == CheckState.Checked)
						m_months[index - 1] = 1;
					else
						m_months[index - 1] = 0;
				} 
				else if (m_type == TimeType.day)
				{
					int index = e.Index;
					if (e.NewValue == CheckState.Checked)
						m_days[index - 1] = 1;
					else
						m_days[index - 1] = 0;
				}
				else if (m_type == TimeType.dow)
				{
					int index = e.Index;
					if (e.NewValue == CheckState.Checked)
						m_dows[index - 1] = 1;
					else
						m_dows[index - 1] = 0;
				}
				else if (m_type == TimeType.hour)
				{
					// Item 10 is labelled "09-00 - 10-00" and sets m_hours[9].
					int index = e.Index;
					if (e.NewValue == CheckState.Checked)
						m_hours[index - 1] = 1;
					else
						m_hours[index - 1] = 0;
				}
        else if (m_type == TimeType.height)
        {
          // Item 1 is the 80-85 band and sets m_heights[0].
          int index = e.Index;
          if (e.NewValue == CheckState.Checked)
            m_heights[index - 1] = 1;
          else
            m_heights[index - 1] = 0;
        }
      }
		}

		/// <summary>
		/// Discards the edits: no callback runs, so the caller's lists stay as they were.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
      m_form.Enabled = true;
      this.Close();
		}

		/// <summary>
		/// Maps 1 to 7 to localized weekday names starting with Monday; any other value returns
		/// null.
		/// </summary>
		public static string intToWeek(int week)
		{
			string returnString = null;
			switch (week)
			{
				case 1:
					returnString = MyResources.GetString("MonText");
					break;
				case 2:
					returnString = MyResources.GetString("TueText");
					break;
				case 3:
					returnString = MyResources.GetString("WedText");
					break;
				case 4:
					returnString = MyResources.GetString("ThuText");
					break;
				case 5:
					returnString = MyResources.GetString("FriText");
					break;
				case 6:
					returnString = MyResources.GetString("SatText");
					break;
				case 7:
					returnString =  MyResources.GetString("SunText");
					break;
			}
			return returnString;
		}

		/// <summary>
		/// Maps 1 to 12 to localized month names; any other value returns null.
		/// </summary>
		public static string intToMonth(int month)
		{
			string returnString = null;
			switch (month)
			{
				case 1:
					 returnString = MyResources.GetString("JanText");
					break;
				case 2:
					 returnString = MyResources.GetString("FebText");
					break;
				case 3:
					 returnString = MyResources.GetString("MarText");
					break;
				case 4:
					 returnString = MyResources.GetString("AprText");
					break;
				case 5:
					 returnString = MyResources.GetString("MayText");
					break;
				case 6:
					 returnString = MyResources.GetString("JunText");
					break;
				case 7:
					 returnString = MyResources.GetString("JulText");
					break;
				case 8:
					 returnString = MyResources.GetString("AugText");
					break;
				case 9:
					 returnString = MyResources.GetString("SepText");
					break;
				case 10:
					 returnString = MyResources.GetString("OctText");
					break;
				case 11:
					 returnString = MyResources.GetString("NovText");
					break;
				case 12:
					 returnString = MyResources.GetString("DecText");
					break;
			}
			return returnString;
		}

		/// <summary>
		/// Formats an hour as a one-hour range, zero-padded to two digits: 9 gives "09-00 - 10-00"
		/// and 23 gives "23-00 - 24-00".
		/// </summary>
		public static string intToHour(int _hour)
		{
			int nextHour = _hour + 1;
			return _hour.ToString("d2") + "-00 - " + nextHour.ToString("d2") + "-00";
		}

    /// <summary>
    /// Maps band index 0 to 26 to a height range; index 0 covers 80-85, each later index k covers
    /// 81 + 5k to 85 + 5k, so 26 gives 211-215; other values return null.
    /// </summary>
    public static string intToHeights(int _heights)
    {
      string returnString = null;
      switch (_heights)
      {
        case 0:
          returnString = "80-85";
          break;
        case 1:
          returnString = "86-90";
          break;
        case 2:
          returnString = "91-95";
          break;
        case 3:
          returnString = "96-100";
          break;
        case 4:
          returnString = "101-105";
          break;
        case 5:
          returnString = "106-110";
          break;
        case 6:
          returnString = "111-115";
          break;
        case 7:
          returnString = "116-120";
          break;
        case 8:
          returnString = "121-125";
          break;
        case 9:
          returnString = "126-130";
          break;
        case 10:
          returnString = "131-135";
          break;
        case 11:
          returnString = "136-140";
          break;
        case 12:
          returnString = "141-145";
          break;
        case 13:
          returnString = "146-150";
          break;
        case 14:
          returnString = "151-155";
          break;
        case 15:
          returnString = "156-160";
          break;
        case 16:
          returnString = "161-165";
          break;
        case 17:
          returnString = "166-170";
          break;
        case 18:
          returnString = "171-175";
          break;
        case 19:
          returnString = "176-180";
          break;
        case 20:
          returnString = "181-185";
          break;
        case 21:
          returnString = "186-190";
          break;
        case 22:
          returnString = "191-195";
          break;
        case 23:
          returnString = "196-200";
          break;
        case 24:
          returnString = "201-205";
          break;
        case 25:
          returnString = "206-210";
          break;
        case 26:
          returnString = "211-215";
          break;
      }
      return returnString;
    }
		/// <summary>
		/// Fills the list: "All" first, ticked only if no entry is unticked, then one item per
		/// entry ticked from its value; an empty list leaves "All" ticked.
		/// </summary>
		private void TimeInterval_Load(object sender, System.EventArgs e)
		{
			if (m_type == TimeType.year)
			{
				bool allChecked = true;
        for (int i = 0; i < m_yearsCheck.Count; i++)
        {
          if ((bool)m_yearsCheck[i] == false)
          {
            allChecked = false;
            break;
          }
        }
				// Adding "All" before the entries makes list index i + 1 line up with slot i in
				// ItemCheck.
				this.timeCheckedListBox.Items.Add(MyResources.GetString("AllText"), allChecked);
				for (int i = 0; i < m_years.Count; i++)
				{
					this.timeCheckedListBox.Items.Add(m_years[i], (bool)m_yearsCheck[i]);
				}
				// With no item selected yet, any ItemCheck this raises for index 0 does not
				// cascade to the other items.
				this.timeCheckedListBox.SetItemChecked(0, allChecked);
			}
			else if (m_type == TimeType.month)
			{
				bool allChecked = true;
				for (int i= 0; i < m_months.Count; i++)
				{
					// One unticked month is enough to leave "All" unticked, so the scan stops
					// there.
					if ((int)m_months[i] == 0)
					{
						allChecked = false;
						break;
					}
				}
				this.timeCheckedListBox.Items.Add(MyResources.GetString("AllText"), allChecked);
				for (int i= 0; i < m_months.Count; i++)
				{
					// Only the value 1 ticks an item.
					bool isChecked = (int)m_months[i] == 1;
					this.timeCheckedListBox.Items.Add(intToMonth(i + 1), isChecked);
				}
				this.timeCheckedListBox.SetItemChecked(0, allChecked);
			}
			else if (m_type == TimeType.day)
			{
				bool allChecked = true;
				for (int i= 0; i < m_days.Count; i++)
				{
					if ((int)m_days[i] == 0)
					{
						allChecked = false;
						break;
					}
				}
				this.timeCheckedListBox.Items.Add(MyResources.GetString("AllText"), allChecked);
				for (int i= 0; i < m_days.Count; i++)
				{
					bool isChecked = (int)m_days[i] == 1;
					this.timeCheckedListBox.Items.Add((i + 1).ToString(), isChecked);
				}
				this.timeCheckedListBox.SetItemChecked(0, allChecked);
			}
			else if (m_type == TimeType.dow)
			{
				bool allChecked = true;
				for (int i= 0; i < m_dows.Count; i++)
				{
					if ((int)m_dows[i] == 0)
					{
						allChecked = false;
						break;
					}
				}
				this.timeCheckedListBox.Items.Add(MyResources.GetString("AllText"), allChecked);
				for (int i= 0; i < m_dows.Count; i++)
				{
					bool isChecked = (int)m_dows[i] == 1;
					this.timeCheckedListBox.Items.Add(intToWeek(i + 1), isChecked);
				}
				this.timeCheckedListBox.SetItemChecked(0, allChecked);
			}
			else if (m_type == TimeType.hour)
			{
				bool allChecked = true;
				for (int i= 0; i < m_hours.Count; i++)
				{
					if ((int)m_hours[i] == 0)
					{
						allChecked = false;
						break;
					}
				}
				this.timeCheckedListBox.Items.Add(MyResources.GetString("AllText"), allChecked);
				for (int i = 0; i < m_hours.Count; i++)
				{
					bool isChecked = (int)m_hours[i] == 1;
					// Hours are labelled from the slot index itself, so slot 0 reads "00-00 -
					// 01-00", unlike months and weekdays, which use i + 1.
					this.timeCheckedListBox.Items.Add(intToHour(i), isChecked);
				}
				this.timeCheckedListBox.SetItemChecked(0, allChecked);
			}
      else if (m_type == TimeType.height)
      {
        bool allChecked = true;
        for (int i = 0; i < m_heights.Count; i++)
        {
          if ((int)m_heights[i] == 0)
          {
            allChecked = false;
            break;
          }
        }
        this.timeCheckedListBox.Items.Add(MyResources.GetString("AllText"), allChecked);
        for (int i = 0; i < m_heights.Count; i++)
        {
          bool isChecked = (int)m_heights[i] == 1;
          // Heights are also labelled from the zero-based slot index.
          this.timeCheckedListBox.Items.Add(intToHeights(i), isChecked);
        }
        this.timeCheckedListBox.SetItemChecked(0, allChecked);
      }
		}

    /// <summary>
    /// Hands the edited copy to the callback for m_type, then re-enables m_form and closes; the
    /// year picker passes only the tick flags, in the order of the years it was given.
    /// </summary>
    private void saveButton_Click(object sender, System.EventArgs e)
    {
      if (m_type == TimeType.year)
      {
        upYears(m_yearsCheck);
      }
      else if (m_type == TimeType.month)
      {
        upMonths(m_months);
      }
      else if (m_type == TimeType.day)
      {
          upDays(m_days);
      }
      else if (m_type == TimeType.dow)
      {
          upDows(m_dows);
      }
      else if (m_type == TimeType.hour)
      {
          upHours(m_hours);
      }
      else if (m_type == TimeType.height)
      {
        upHeights(m_heights);
      }
      m_form.Enabled = true;
      this.Close();
    }

    /// <summary>
    /// Runs on every close, including the window's close box, so m_form is re-enabled even when
    /// neither button is used.
    /// </summary>
    private void TimeInterval_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      m_form.Enabled = true;
    }
    
    /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
    protected override void Dispose(bool disposing)
      {

          // Releases the components container first; the finally block makes sure the base form is
          // disposed even if that throws.
          if (disposing)
          {
              try
              {
                  DisposeComponents();
              }
              finally
              {
                  base.Dispose(true);
              }
          }
          else
          {
              // Call Dispose on your base class.
              base.Dispose(false);
          }
      }
   }
}
