/*
 * Defines an internal enumeration whose 97 named members take the consecutive integer values 0
 * through 96, each used once with no gaps. The blank lines that split the members into groups do
 * not affect the numbering.
 */
using System;

using Blacklight;

namespace AudioEngine
{
  using WindowID = UInt16;
  using tokenid_t = UInt64;

  /// <summary>
  /// With no base type given, the enum is stored as int. Because every member has an explicit
  /// value, moving lines around keeps each name's number.
  /// </summary>
  internal enum PaneInvoker
  {
    /// <summary>
    /// Zero is the default of the enum, so an unassigned field or a default(PaneInvoker) reads as
    /// valuesDisposed.
    /// </summary>
    valuesDisposed = 0,

    currentPath = 1,

    currentWindow = 2,

    parentNames = 3,

    versionSet = 4,

    wrapperToken = 5,

    rootWindow = 6,

    outputToken = 7,

    queryEnabled = 8,

    dataInstance = 9,

    cancelHeader = 10,


    nameCount = 11,

    nodeCollection = 12,

    firstMessage = 13,

    rootFont = 14,

    firstManager = 15,

    addressMap = 16,

    nextMessage = 17,

    nameHeader = 18,

    userDataID = 19,

    optionsID = 20,

    firstFilter = 21,

    idCache = 22,

    previousCategory = 23,

    timerPosition = 24,

    messageEnabled = 25,

    childCaption = 26,


    valuesCollection = 27,

    nextKeywords = 28,

    windowCount = 29,

    categoryList = 30,

    keywordsSet = 31,

    fontToken = 32,

    reasonToken = 33,

    userDataSet = 34,

    lastVersion = 35,


    captionInitialized = 36,

    valuesHeader = 37,

    caption = 38,

    firstData = 39,

    urlMap = 40,

    nextId = 41,

    category = 42,

    captionList = 43,

    windowCollection = 44,


    lockAvailable = 45,

    windowID = 46,

    valuesPosition = 47,

    syncObjectPosition = 48,

    uriPosition = 49,

    idHandle = 50,

    childUserData = 51,

    rootId = 52,

    parentReason = 53,


    fontHeader = 54,


    userDataList = 55,

    parentHandler = 56,

    activeVersion = 57,

    managerAvailable = 58,

    lockPosition = 59,

    childSyncObject = 60,

    nextNames = 61,

    lockSet = 62,

    keywordsCollection = 63,


    sessionID = 64,

    reasonLength = 65,

    firstLock = 66,

    keywordsInitialized = 67,

    currentNames = 68,

    messageAvailable = 69,

    colorList = 70,

    wrapperEnabled = 71,

    previousNames = 72,


    reasonHandle = 73,

    wrapperCache = 74,

    uriList = 75,

    userDataCollection = 76,

    namePosition = 77,

    nameMap = 78,

    lastUri = 79,

    activeSyncObject = 80,

    uriSet = 81,

    lockCount = 82,





    /// <summary>
    /// The numbering continues straight on from lockCount = 82 despite the blank lines above.
    /// </summary>
    pathInstance = 83,


    url = 84,

    nameCollection = 85,

    generatorDisposed = 86,

    addressInstance = 87,

    rootLock = 88,

    cancelInstance = 89,

    rootUserData = 90,

    outputList = 91,

    versionInstance = 92,

    urlCount = 93,

    addressPosition = 94,

    firstUserData = 95,

    /// <summary>
    /// At 96 this is the highest named value. Casting an int outside 0 to 96 still succeeds but
    /// gives an unnamed value, for which Enum.IsDefined returns false.
    /// </summary>
    currentManager = 96,
  }
}
