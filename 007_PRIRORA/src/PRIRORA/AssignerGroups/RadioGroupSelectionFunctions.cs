using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Builds one interlocked selection function per detail, all sharing the same control position
	/// and one intercancel set, each swapping its own contained groups into the parents.
	/// </summary>
	public class RadioGroupSelectionFunctions
	{
		#region Public properties

		public GroupSelectionFunctionIntercancelSet IntercancelSet
		{
			get => _grouSelectionFunctionInterlockCollection;
		}

		#endregion

		#region Private fields

		private readonly GroupSelectionFunctionIntercancelSet _grouSelectionFunctionInterlockCollection;

		#endregion

		#region Constructors
		
		public RadioGroupSelectionFunctions(
			AssignerRegularity	selFunctionRegularity,
			int					selFunctionRegular,
			int					selFunctionIndex,

			string[]			parentGroupNames,
			string[]			swapPoints,
			FunctionGroupSpecifier[]	parentGroupSpecifiers,
			FunctionDetails[]	functionDetails,
			LedColourType		baseColour		= LedColourType.None
		)
		{
			int parentCount = swapPoints.Length;
			// If any detail selects on switch off, every other detail is marked as not doing so.
			bool selectOnOff = functionDetails.Any(d => d.SelectOnSwitchOff);

			_grouSelectionFunctionInterlockCollection = new GroupSelectionFunctionIntercancelSet();
			
			// First LED is not select on switch off
			bool firstLed = true;
			foreach (FunctionDetails details in functionDetails)
			{
				GroupSelectionFunction	GroupSelectionFunction = new GroupSelectionFunction(
					details.Name,  
					selFunctionRegularity, selFunctionRegular, selFunctionIndex,
					details.Legends,
					_grouSelectionFunctionInterlockCollection,
					details.BaseColour == LedColourType.None ? baseColour : details.BaseColour,
					firstLed,
					selectOnOff && !details.SelectOnSwitchOff,
					details.SelectedLedValue);

				// Set up swappers for each parent
				for (int i = 0; i < parentCount; i++)
				{
					string					parentGroupName = parentGroupNames[i];
					string					swapPoint = swapPoints[i];
					string					newContainedGroupName = details.NewContainedGroupNames[i];
					FunctionGroupSpecifier	groupSpecifier = details.GroupSpecifiers[i];

					GroupSelectionFunction.FunctionGroupSwapper.AddGroups(
						swapPoint,
						parentGroupSpecifiers.Select(splGps => new FunctionGroupSwapper.SwapFunctionGroupIdPair(
							splGps.ToFunctionGroupId(parentGroupName),
							(groupSpecifier ?? splGps).ToFunctionGroupId(newContainedGroupName))));
				}

				if (details.SelectOnSwitchOff)
				{
					// If several details set SelectOnSwitchOff, the last one set is the one kept.
					_grouSelectionFunctionInterlockCollection.SelectOnSwitchOffFunction = GroupSelectionFunction;
				}
				firstLed = false;
			}
		}

		public RadioGroupSelectionFunctions(
			AssignerRegularity	selFunctionRegularity,
			int					selFunctionRegular,
			int					selFunctionIndex,

			string[]			parentGroupNames,
			string				swapPoint,
			FunctionGroupSpecifier[]	parentGroupSpecifiers,
			FunctionDetails[]	functionDetails,
			LedColourType		baseColour		= LedColourType.None
		)
		: this(
			selFunctionRegularity,
			selFunctionRegular,
			selFunctionIndex,

			parentGroupNames,
			parentGroupNames.Select(p => swapPoint).ToArray(),
			parentGroupSpecifiers,
			functionDetails,
			baseColour)
		{
		}

		public RadioGroupSelectionFunctions(
			AssignerRegularity	selFunctionRegularity,
			int					selFunctionRegular,
			int					selFunctionIndex,

			string				parentGroupName,
			string				swapPoint,
			FunctionGroupSpecifier[]	parentGroupSpecifiers,
			FunctionDetails[]	functionDetails,
			LedColourType		baseColour		= LedColourType.None
		)
		: this(
			selFunctionRegularity,
			selFunctionRegular,
			selFunctionIndex,

			new[] { parentGroupName },
			new[] { swapPoint },
			parentGroupSpecifiers,
			functionDetails,
			baseColour)
		{
		}

		/// <summary>
		/// As above, under the names the main screen's function panel groups (026) give the parameters: the selection
		/// functions' regular and index as the position (xPos, yPos), the parent group's name and its swap point as
		/// the function name and the new section name, the parent groups' specifiers as the new page groups.
		/// </summary>
		public RadioGroupSelectionFunctions(
			AssignerRegularity	regularity,
			int					xPos,
			int					yPos,
			string				functionName,
			string				newSectionName,
			System.Collections.Generic.IEnumerable<FunctionGroupSpecifier>	newPageGroups,
			FunctionDetails[]	functionDetailsArray,
			LedColourType		defaultColour	= LedColourType.None
		)
		: this(regularity, xPos, yPos, functionName, newSectionName, newPageGroups.ToArray(), functionDetailsArray, defaultColour)
		{
		}

		/// <summary>
		/// As above, with the function details listed one by one (026's bay parameter pages list them so).
		/// </summary>
		public RadioGroupSelectionFunctions(
			AssignerRegularity	regularity,
			int					xPos,
			int					yPos,
			string				functionName,
			string				newSectionName,
			System.Collections.Generic.IEnumerable<FunctionGroupSpecifier>	newPageGroups,
			params FunctionDetails[]	functionDetailsArray
		)
		: this(regularity, xPos, yPos, functionName, newSectionName, newPageGroups.ToArray(), functionDetailsArray, LedColourType.None)
		{
		}

		/// <summary>
		/// Selection functions that swap several parents at once (026's EQ and dynamics pages): each parent's name and
		/// swap point in the same order, and each detail names one new contained group per parent.
		/// </summary>
		public RadioGroupSelectionFunctions(
			AssignerRegularity	regularity,
			int					xPos,
			int					yPos,
			string[]			multiPageFunctionNames,
			string[]			multipageFunctionSectionNames,
			System.Collections.Generic.IEnumerable<FunctionGroupSpecifier>	newPageGroups,
			FunctionDetails[]	functionDetailsArray,
			LedColourType		defaultColour	= LedColourType.None
		)
		: this(regularity, xPos, yPos, multiPageFunctionNames, multipageFunctionSectionNames, newPageGroups.ToArray(), functionDetailsArray, defaultColour)
		{
		}

		#endregion

		#region FunctionDetails class
		
		public class FunctionDetails
		{
			#region Constructors
			
			public FunctionDetails(
				string	name,
				string[]	legends,
				string		newContainedGroupName,
				FunctionGroupSpecifier		groupSpecifier			= null,
				LedColourType	baseColour		= LedColourType.None,
				bool			selectOnSwitchOff	= false,
				LedValueEventArgs		selectedLedValue	= null
			)
			: this(name, legends, new[] { newContainedGroupName }, new[] { groupSpecifier }, baseColour, selectOnSwitchOff, selectedLedValue)
			{
			}

			public FunctionDetails(
				string	name,
				string[]		legends,
				string[]		newContainedGroupNames,
				FunctionGroupSpecifier[]		groupSpecifiers			= null,
				LedColourType	baseColour		= LedColourType.None,
				bool			selectOnSwitchOff	= false,
				LedValueEventArgs		selectedLedValue	= null
			)
			{
				_name				= name;
				_legends				= legends;
				_newContainedGroupNames				= newContainedGroupNames;
				_baseColour				= baseColour;
				_selectOnSwitchOff	= selectOnSwitchOff;
				_selectedLedValue	= selectedLedValue;
				// With no specifiers given, one null per contained group name is supplied, so each
				// falls back to the parent specifier.
				_groupSpecifiers = groupSpecifiers ?? Enumerable.Repeat((FunctionGroupSpecifier)null, newContainedGroupNames.Length).ToArray();
			}

			/// <summary>
			/// A detail with its base colour, as the main screen's function panel groups (026) name it (ledColour).
			/// </summary>
			public FunctionDetails(string name, string[] legends, string newContainedGroupName, LedColourType ledColour)
			: this(name, legends, newContainedGroupName, null, ledColour)
			{
			}

			/// <summary>
			/// As above, for a detail that swaps several parents.
			/// </summary>
			public FunctionDetails(string name, string[] legends, string[] newContainedGroupNames, LedColourType ledColour)
			: this(name, legends, newContainedGroupNames, null, ledColour)
			{
			}

			/// <summary>
			/// A detail with its group specifier and its base colour, as the main screen's studio selection (026)
			/// names it (on).
			/// </summary>
			public FunctionDetails(string name, string[] legends, string newContainedGroupName, FunctionGroupSpecifier groupSpecifier, LedColourType on)
			: this(name, legends, newContainedGroupName, groupSpecifier, on, false, null)
			{
			}

			/// <summary>
			/// A detail that is selected when its switch is switched off, as the main screen's function panel groups
			/// (026) name it (preventGrail).
			/// </summary>
			public FunctionDetails(string name, string[] legends, string newContainedGroupName, bool preventGrail)
			: this(name, legends, newContainedGroupName, null, LedColourType.None, preventGrail)
			{
			}

			/// <summary>
			/// As above, for a detail that swaps several parents.
			/// </summary>
			public FunctionDetails(string name, string[] legends, string[] newContainedGroupNames, bool preventGrail)
			: this(name, legends, newContainedGroupNames, null, LedColourType.None, preventGrail)
			{
			}

			#endregion

			#region Private fields

			private readonly string	 		_name;
			private readonly string[]	 		_legends;
			private readonly string[]			_newContainedGroupNames;
			private readonly LedColourType		_baseColour;
			private readonly bool				_selectOnSwitchOff;
			private readonly LedValueEventArgs		_selectedLedValue;
			private readonly FunctionGroupSpecifier[]		_groupSpecifiers;

			#endregion

			#region Public properties
			
			public string Name
			{
				get => _name;
			}
			public string[] Legends
			{
				get => _legends;
			}

			public string[] NewContainedGroupNames
			{
				get => _newContainedGroupNames;
			}

			public LedColourType	BaseColour
			{
				get => _baseColour;
			}

			public bool SelectOnSwitchOff
			{
				get => _selectOnSwitchOff;
			}

			public LedValueEventArgs SelectedLedValue
			{
				get => _selectedLedValue;
			}

			public FunctionGroupSpecifier[] GroupSpecifiers
			{
				get => _groupSpecifiers;
			}
			#endregion
		}

		#endregion
	}
}
