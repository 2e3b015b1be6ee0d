/*
 * Declares internal AudioEngine types: a set-only JoinEmulator flag and three int-backed enums.
 * FileOptions runs from 0 to 96 with no gaps. DanteIndicatorState and IOCard reuse leading
 * FileOptions names, but a shared name does not always mean a shared value.
 */
namespace AudioEngine
{
	/// <summary>
	/// The flag has a setter only, so its current value can't be read back through this interface.
	/// </summary>
	internal interface ISettableRunningState
	{
		bool JoinEmulator { set; }
	}

	/// <summary>
	/// Holds 97 members with values 0 to 96, each one greater than the last.
	/// </summary>
	internal enum FileOptions
	{
		captionSet = 0,
		urlInitialized = 1,
		generatorID = 2,
		rootManager = 3,
		versionCache = 4,
		previousLog = 5,
		generatorCollection = 6,
		optionsDisposed = 7,
		namesToken = 8,
		rootNode = 9,
		rootLock = 10,
		queryID = 11,
		sessionToken = 12,
		versionCollection = 13,
		categorySet = 14,
		managerInitialized = 15,
		firstName = 16,
		nextMessage = 17,
		addressToken = 18,
		generatorHeader = 19,
		optionsEnabled = 20,
		currentLock = 21,
		nameCount = 22,
		fontHandle = 23,
		lastCancel = 24,
		captionInstance = 25,
		activeLog = 26,
		nameID = 27,
		rootColor = 28,
		dataCount = 29,
		wrapperInstance = 30,
		dataMap = 31,
		childId = 32,
		urlLength = 33,
		lastOutput = 34,
		valuesCollection = 35,
		containerCache = 36,
		queryDisposed = 37,
		activeLine = 38,
		previousQuery = 39,
		rootId = 40,
		rootQuery = 41,
		sessionHandle = 42,
		rootLog = 43,
		namesPosition = 44,
		idCollection = 45,
		fontPosition = 46,
		optionsInstance = 47,
		nodeInitialized = 48,
		uriToken = 49,
		managerCount = 50,
		previousHandler = 51,
		urlList = 52,
		parentMessage = 53,
		firstContainer = 54,
		firstTimer = 55,
		activeSession = 56,
		colorList = 57,
		nodePosition = 58,
		managerHandle = 59,
		activePropStore = 60,
		addressHeader = 61,
		idLength = 62,
		dataSet = 63,
		propStore = 64,
		captionToken = 65,
		activeNames = 66,
		currentName = 67,
		parentKeywords = 68,
		currentCaption = 69,
		pathHeader = 70,
		firstCategory = 71,
		previousMessage = 72,
		reasonCache = 73,
		messageAvailable = 74,
		captionMap = 75,
		firstLine = 76,
		activeNode = 77,
		parentVersion = 78,
		lockMap = 79,
		activeUri = 80,
		syncObjectLength = 81,
		valuesPosition = 82,
		idCache = 83,
		childMessage = 84,
		firstUserData = 85,
		keywordsDisposed = 86,
		pathPosition = 87,
		nextQuery = 88,
		containerSet = 89,
		currentPropStore = 90,
		firstVersion = 91,
		previousNames = 92,
		urlHandle = 93,
		cancelCollection = 94,
		nextLine = 95,
		firstColor = 96
	}

	/// <summary>
	/// Its first ten names and values match FileOptions (0 to 9), but rootLock breaks the pattern.
	/// </summary>
	internal enum DanteIndicatorState
	{
		captionSet = 0,
		urlInitialized = 1,
		generatorID = 2,
		rootManager = 3,
		versionCache = 4,
		previousLog = 5,
		generatorCollection = 6,
		optionsDisposed = 7,
		namesToken = 8,
		rootNode = 9,
		/// <summary>
		/// rootLock is 15 here but 10 in FileOptions. Converting by value from this enum to
		/// FileOptions therefore turns rootLock into managerInitialized.
		/// </summary>
		rootLock = 15
	}

	/// <summary>
	/// The first five names and values match FileOptions and DanteIndicatorState.
	/// </summary>
	internal enum IOCard
	{
		captionSet = 0,
		urlInitialized = 1,
		generatorID = 2,
		rootManager = 3,
		versionCache = 4
	}
}
