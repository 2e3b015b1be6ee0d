/*
 * Keeps, separately for the Store and Recall filters, flags that record which rows, sections and
 * row-and-section pairs are edited, plus which of those came from the setup tree. Single toggles
 * flip one flag and return its new value. Bulk toggles read the current event from the host, flip
 * every listed flag that has no setup mark, notify the host, and flip a per-filter bulk flag so
 * that a later setup-tree toggle reverses them first. Query methods read the flags, DeployView
 * clears them, and DisposeTemplate prunes a row's setup marks. Two scratch lists are instance
 * state shared between methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.CueAutomation;

namespace ViewModel
    {
      /// <summary>
      /// Every per-filter map is built with entries for Store and Recall only, so a FilterType
      /// value other than those two makes the indexers throw KeyNotFoundException.
      /// </summary>
      internal class StoreRecallFilterEditTracker
        {
            /// <summary>
            /// Section id that means the whole row: DisposeSymbol routes it to EnterList, and
            /// optionsDisposed stores it as a row's whole-row setup mark.
            /// </summary>
            public const int ALL_SETUP_ID = -1;

            /// <summary>
            /// Supplies the trace source, the current event (null when there is none), and the
            /// notification sent after each bulk toggle.
            /// </summary>
            private readonly IFilterEditTrackerHost rootLock;
            
            public StoreRecallFilterEditTracker(IFilterEditTrackerHost topViewViewModel)
            {
                rootLock = topViewViewModel;
                
            }
            /// <summary>
            /// True when any row, section, or row-and-section flag of this filter is set; a failure
            /// is traced and then rethrown, unlike the bulk toggles, which swallow it.
            /// </summary>
            public bool TestNode(AutomationStoreRecallFilterViewModelBase.FilterType type)
            {
                try
                {
                    return this.rootManager[type].Values.Contains(true)
                        || this.previousLog[type].Values.Contains(true)
                        || this.versionCache[type].Values.Any(x => x.Values.Contains(true));
                }
                catch (Exception ex)
                {
                    this.rootLock.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AnyEdits failed because {0}", ex);
                    throw;
                }
            }
            
            /// <summary>
            /// Like TestNode but ignores the row-and-section flags in versionCache.
            /// </summary>
            public bool UpdateReference(AutomationStoreRecallFilterViewModelBase.FilterType type)
            {
                try
                {
                    return this.rootManager[type].Values.Contains(true) || this.previousLog[type].Values.Contains(true);
                }
                catch (Exception ex)
                {
                    this.rootLock.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AnyColumnOrRowEdits failed because {0}", ex);
                    throw;
                }
            }
            

            /// <summary>
            /// True when any row-and-section flag is set; rows whose entries are all false count as
            /// unedited.
            /// </summary>
            public bool CopyOptions(AutomationStoreRecallFilterViewModelBase.FilterType type)
            {
                try
                {
                    return versionCache != null && this.versionCache[type].Values.Any(x => x.Values.Contains(true));
                }
                catch (Exception ex)
                {
                    this.rootLock.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AnyExpandedRowEdits failed because {0}", ex);
                    throw;
                }
            }
           

            /// <summary>
            /// Flips one section's edited flag and returns the new value; a section seen for the
            /// first time is added as false, so the first call returns true. For the setup tree, an
            /// active bulk column toggle is first reversed by running ListEmulator again, the
            /// section is then forced on, and generatorCollection is kept in step with the result
            /// so later bulk toggles skip this section.
            /// </summary>
            public bool InsertEditor(AutomationStoreRecallFilterViewModelBase.FilterType type, AutoSection section, bool isSetupTree = false)
            {
                bool checkingForSetupEdits;
                Dictionary<AutoSection, bool> sectionEditDictionary = this.previousLog[type];
                if (!sectionEditDictionary.ContainsKey(section))
                    sectionEditDictionary.Add(section, false);
                if (isSetupTree)
                {
                    // urlInitialized is set only by ListEmulator, so true here means the last bulk
                    // column toggle is still in effect; when the host has an event, ListEmulator
                    // flips the flag back, so the next setup-tree call takes the plain toggle
                    // path.
                    if (this.urlInitialized[type])
                    {
                        // This flips every unmarked section the event lists, possibly including
                        // this one, which the next assignment then overrides.
                        ListEmulator(type);

                        checkingForSetupEdits = true; // Make entire section enabled for all
                    }
                    else
                    {
                        checkingForSetupEdits =
                            !sectionEditDictionary[section]; // use the Toggle All's value if available
                    }
                    if (checkingForSetupEdits)
                    {
                        // generatorCollection holds each section at most once; being in it makes
                        // ListEmulator leave that section alone.
                        if (!this.generatorCollection[type].Contains(section))
                            this.generatorCollection[type].Add(section);
                    }
                    else
                    {
                        // In this case, if the corresponding column is disabled, then this shouldn't be enabling this section's checkbox (i.e. this shouldn't mark it as having setup edits)
                        if (this.generatorCollection[type].Contains(section))
                            this.generatorCollection[type].Remove(section);
                    }
                }
                else
                {
                    // Outside the setup tree the flag is simply flipped and generatorCollection is
                    // left untouched.
                    checkingForSetupEdits = !sectionEditDictionary[section];
                }

                return sectionEditDictionary[section] = checkingForSetupEdits;
            }

            /// <summary>
            /// Flips one row-and-section flag, or the whole-row flag when sectionID is
            /// ALL_SETUP_ID, and returns the new value; a new pair is stored as false, so the first
            /// call returns true. From the setup tree with a bulk row toggle active, EditXmlFile
            /// first reverses that toggle and the pair is forced on. Setup-tree calls also add or
            /// remove sectionID in the row's setup marks to match the result.
            /// </summary>
            public bool DisposeSymbol(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity rowKey, int sectionID, bool isSetupTree = false)
            {
                if (sectionID == ALL_SETUP_ID)
                {
                    return EnterList(type, rowKey, isSetupTree);
                }
                // Missing row and pair entries are created as false before the flip; nothing
                // removes them, so ResolveStream stays true for the row afterwards.
                if (!this.versionCache[type].ContainsKey(rowKey))
                    this.versionCache[type].Add(rowKey, new Dictionary<int, bool>());
                if (!this.versionCache[type][rowKey].ContainsKey(sectionID))
                    this.versionCache[type][rowKey].Add(sectionID, false); // note no check for default to skipping this data type here

                bool checkingForSetupEdits;
                
                // generatorID is true only after an earlier EditXmlFile; calling it here flips it
                // back, and its nested calls pass isSetupTree as false, so this branch does not
                // recurse.
                if (isSetupTree && this.generatorID[type])
                {
                    EditXmlFile(type);
                    checkingForSetupEdits = true; // Make entire section and row enabled for all
                }
                else
                {
                    checkingForSetupEdits = !this.versionCache[type][rowKey][sectionID];
                }
                
                
                // Setup marks change only from the setup tree, so non-setup toggles neither add
                // nor clear them.
                if (isSetupTree)
                {
                    Dictionary<AssignerRegularity, List<int>> skipManager = this.optionsDisposed[type];
                    if (checkingForSetupEdits)
                    {
                        if (!skipManager.ContainsKey(rowKey))
                            skipManager.Add(rowKey, new List<int>());
                        if (!skipManager[rowKey].Contains(sectionID))
                            skipManager[rowKey].Add(sectionID);
                    }
                    else
                    {
                        // In this case, if the corresponding column is disabled, then this shouldn't be enabling this section's checkbox (i.e. this shouldn't mark it as having setup edits)
                        if (skipManager.ContainsKey(rowKey))
                        {
                            if (skipManager[rowKey].Contains(sectionID))
                                skipManager[rowKey].Remove(sectionID);
                        }
                    }
                }

                // The assignment both stores and returns the new flag.
                return this.versionCache[type][rowKey][sectionID] = checkingForSetupEdits;
            }

            /// <summary>
            /// Whole-row counterpart of DisposeSymbol: flips the row's flag in rootManager and
            /// records the setup mark under ALL_SETUP_ID in the row's list.
            /// </summary>
            private bool EnterList(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity rowKey, bool isSetupTree)
            {
                bool checkingForSetupEdits;
                Dictionary<AssignerRegularity, bool> rowEditDictionary = this.rootManager[type];
                if (!rowEditDictionary.ContainsKey(rowKey))
                    rowEditDictionary.Add(rowKey, false);
                // As in DisposeSymbol, the pending bulk row toggle is reversed before the row is
                // forced on.
                if (isSetupTree && this.generatorID[type])
                {
                    EditXmlFile(type);
                    checkingForSetupEdits = true; // Make entire section and row enabled for all
                }
                else
                {
                    checkingForSetupEdits = !rowEditDictionary[rowKey];
                }

                if (isSetupTree)
                {
                    Dictionary<AssignerRegularity, List<int>> skipManager = this.optionsDisposed[type];
                    if (checkingForSetupEdits)
                    {
                        if (!skipManager.ContainsKey(rowKey))
                            skipManager.Add(rowKey, new List<int>());
                        if (!skipManager[rowKey].Contains(ALL_SETUP_ID))
                            skipManager[rowKey].Add(ALL_SETUP_ID);
                    }
                    else
                    {
                        // In this case, if the corresponding column is disabled, then this shouldn't be enabling this section's checkbox (i.e. this shouldn't mark it as having setup edits)
                        if (skipManager.ContainsKey(rowKey))
                        {
                            if (skipManager[rowKey].Contains(ALL_SETUP_ID))
                                skipManager[rowKey].Remove(ALL_SETUP_ID);
                        }
                    }
                }

                // Returns the stored value, so callers see true when the row ended up edited.
                return rowEditDictionary[rowKey] = checkingForSetupEdits;
            }
            
            /// <summary>
            /// Bulk column toggle: flips the flag of each section that the current event lists
            /// under any row, skipping sections in generatorCollection, then notifies the host and
            /// flips urlInitialized. namesToken records sections already handled, so a section
            /// listed under several rows is flipped once. With no event nothing changes. A failure
            /// is traced and swallowed, and if it comes midway, urlInitialized keeps its old value
            /// even though some sections were flipped.
            /// </summary>
            public void ListEmulator(AutomationStoreRecallFilterViewModelBase.FilterType type)
            {
                try
                {
                    // namesToken is instance state reused by every call, so it is emptied before
                    // the scan.
                    namesToken.Clear();

                    var fileEvent = this.rootLock.ReplaceEditorAndDeleteImage();
                    if (fileEvent == null)
                        return;
                    
                    foreach (var rowPair in fileEvent.Store)
                    {
                        foreach (var sectionPair in rowPair.Value)
                        {
                            // Example: rows A and B both list section S, and S is not in
                            // generatorCollection; S is flipped while scanning A and skipped for
                            // B, so it ends flipped once.
                            if (!namesToken.Contains(sectionPair.Key) && !this.generatorCollection[type].Contains(sectionPair.Key))
                            {
                                namesToken.Add(sectionPair.Key);
                                // isSetupTree is false, so InsertEditor flips the flag without
                                // reading urlInitialized and without calling back into this
                                // method.
                                InsertEditor(type, sectionPair.Key, false);
                            }
                        }
                    }

                    // The bool the host returns is not used.
                    this.rootLock.AllocateQueueAndDeleteImage(type);

                    // The flag is toggled rather than set, so two successful calls leave the bulk
                    // column state where it started.
                    this.urlInitialized[type] = !this.urlInitialized[type];
                }
                catch (Exception ex)
                {
                    this.rootLock.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ToggleAllColumnEdit failed because {0}", ex);
                }
            }

            /// <summary>
            /// Clears every row, section and row-and-section flag of one filter while keeping the
            /// keys; setup marks and both bulk flags are left as they are.
            /// </summary>
            public void DeployView(AutomationStoreRecallFilterViewModelBase.FilterType type)
            {
                // The check only skips the loop when no flag is set; the result would be the same
                // without it.
                if (this.rootManager[type].Values.Contains(true))
                {
                    Dictionary<AssignerRegularity, bool> rowEditDictionary = this.rootManager[type];
                    // Keys are copied first, so the dictionary is not written to while its own key
                    // collection is being enumerated.
                    foreach (var row in rowEditDictionary.Keys.ToList())
                    {
                        rowEditDictionary[row] = false;
                    }
                }
                if (this.previousLog[type].Values.Contains(true))
                {
                Dictionary<AutoSection, bool> sectionEditDictionary = this.previousLog[type];
                    foreach (var section in sectionEditDictionary.Keys.ToList())
                    {
                        sectionEditDictionary[section] = false;
                    }
                }

                if (this.versionCache[type].Values.Any(x => x.Values.Contains(true)))
                {
                    var sectionRowEditDictionary = this.versionCache[type];
                    foreach (var row in sectionRowEditDictionary.Keys.ToList())
                    {
                        // Inner keys are copied for the same reason before each row's flags are
                        // cleared.
                        foreach (var section in sectionRowEditDictionary[row].Keys.ToList())
                        {
                            sectionRowEditDictionary[row][section] = false;
                        }
                    }
                }
            }
            
            /// <summary>
            /// Bulk row toggle: for each row in the current event, passes its section map to the
            /// private DisposeSymbol, then notifies the host and flips generatorID. With no event
            /// nothing changes. Failures are traced and swallowed, leaving generatorID as it was.
            /// </summary>
            public void EditXmlFile(AutomationStoreRecallFilterViewModelBase.FilterType type)
            {
                try
                {
                    var fileEvent = this.rootLock.ReplaceEditorAndDeleteImage();
                    if (fileEvent == null)
                        return;
                    
                    foreach (var storeData in fileEvent.Store)
                    {
                        // The third argument is a section map, not an int, so this call binds to
                        // the private overload.
                        DisposeSymbol(type, storeData.Key, storeData.Value);
                    }
                    this.rootLock.AllocateQueueAndDeleteImage(type);

                    // The toggle lets a later setup-tree DisposeSymbol or EnterList see that this
                    // bulk flip is still in effect.
                    this.generatorID[type] = !this.generatorID[type];
                }
                catch (Exception ex)
                {
                    this.rootLock.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ToggleAllRowsEdit failed because {0}", ex);
                }
            }

            /// <summary>
            /// Prunes the setup marks of one row so that only section numbers still shown in the
            /// path display, and the whole-row mark while the row is still in the event, remain,
            /// for both filters.
            /// </summary>
            public void DisposeTemplate(AssignerRegularity rowKey)
            {
                try
                {
                    var fileEvent = this.rootLock.ReplaceEditorAndDeleteImage();
                    // With no event, the marks are left untouched rather than cleared.
                    if (fileEvent == null)
                        return;

                    // rootNode is scratch also filled by the private DisposeSymbol, so it is
                    // cleared before being rebuilt.
                    this.rootNode.Clear();
                    // At most one entry is used, because of the break below. If the row is not in
                    // the event, rootNode stays empty and ChangeAssistant removes every setup mark
                    // of the row.
                    foreach (var rowData in fileEvent.Store.Where(x => rowKey == x.Key))
                    {
                        foreach (var sectionData in rowData.Value)
                        {
                            foreach (var SectionPair in sectionData.Value)
                            {
                                // Example: the row has section numbers 2 and 7, and only 2 gets a
                                // display number other than -1; rootNode becomes [2, -1], so a
                                // mark on 7 is dropped while marks on 2 and on the whole row
                                // survive.
                                if (PathNumMapViewModel.Instance.GetDisplayNumber(rowData.Key, SectionPair.Key) != -1 && !this.rootNode.Contains(SectionPair.Key))
                                    this.rootNode.Add(SectionPair.Key);
                            }
                        }
                        // The whole-row setup mark stays while the row is still in the event.
                        this.rootNode.Add(ALL_SETUP_ID);
                        break;
                    }
            
                    // The same list prunes both filters; the edited flags in versionCache and
                    // rootManager are not changed.
                    ChangeAssistant(AutomationStoreRecallFilterViewModelBase.FilterType.Store, rowKey, this.rootNode);
                    ChangeAssistant(AutomationStoreRecallFilterViewModelBase.FilterType.Recall, rowKey, this.rootNode);
                }
                catch (Exception ex)
                {
                    this.rootLock.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateManualSetRowEdits failed because {0}", ex);
                }
            }

            /// <summary>
            /// Removes from the row's setup marks every entry not in data; a row without marks is
            /// skipped. Example: marks [-1, 3, 5] with data [-1, 3] leave [-1, 3].
            /// </summary>
            private void ChangeAssistant(AutomationStoreRecallFilterViewModelBase.FilterType type,
                AssignerRegularity key, ICollection<int> data)
            {
                if (!this.optionsDisposed[type].ContainsKey(key))
                    return;

                // ToArray snapshots the list, since removing from a List<T> while enumerating it
                // throws InvalidOperationException.
                foreach (int entry in this.optionsDisposed[type][key].ToArray())
                {
                    if (!data.Contains(entry))
                        this.optionsDisposed[type][key].Remove(entry);
                }
            }
            
            /// <summary>
            /// Applies one row of a bulk row toggle. It flips the whole-row flag unless that has a
            /// setup mark, then flips each distinct section number found across all of the row's
            /// sections unless the number has a setup mark for the row. Example: sections S1 with
            /// numbers {1, 2} and S2 with {2, 3}, plus a mark on 3, flip numbers 1 and 2 once each.
            /// </summary>
            private void DisposeSymbol(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity key, Dictionary<AutoSection, Dictionary<int, bool>> token)
            {
                var row = key;

                if (!EnableDatabase(type, row, ALL_SETUP_ID))
                    DisposeSymbol(type, row, ALL_SETUP_ID, false); // sets All to reflect the results of patching the children.
                // Clearing is needed because rootNode may still hold numbers from DisposeTemplate
                // or from the previous row.
                this.rootNode.Clear();
                // The Where filter reads rootNode lazily while the loop body adds to it.
                foreach (var sectionno in token.SelectMany(x => x.Value.Keys).Where(sect => !this.rootNode.Contains(sect)))
                {
                    // Adding before the toggle makes later duplicates fail the Where test;
                    // rootNode is only read through Contains, not enumerated, so adding to it here
                    // does not disturb the loop.
                    this.rootNode.Add(sectionno);
                    if (!EnableDatabase(type, row, sectionno))
                        // Don't make this active if was already deactivated
                        DisposeSymbol(type, row, sectionno, false);
                }
            }

            /// <summary>
            /// True when the row has a setup mark for this section number, or for the whole row
            /// when section is ALL_SETUP_ID.
            /// </summary>
            private bool EnableDatabase(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity row,
                int section)
            {
                return this.optionsDisposed[type].ContainsKey(row) && this.optionsDisposed[type][row].Contains(section);
            }
            
            /// <summary>
            /// True when either the whole row or the section is flagged as edited, with false
            /// passed as the fallback for keys not present.
            /// </summary>
            public bool ConnectSolution(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity rowKey, AutoSection sectionKey)
            {
                return ((Dictionary<AssignerRegularity, bool>) this.rootManager[type]).TryGetValueOrDefault<AssignerRegularity, bool>(rowKey, false)
                       || ((Dictionary<AutoSection, bool>) this.previousLog[type]).TryGetValueOrDefault<AutoSection, bool>(sectionKey, false);
                
            }

            /// <summary>
            /// True once the row has any row-and-section entry, even if every flag in it is false.
            /// </summary>
            public bool ResolveStream(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity rowKey)
            {
                return ((Dictionary<AssignerRegularity, Dictionary<int, bool>>) this.versionCache[type]).ContainsKey(rowKey);
            }

            /// <summary>
            /// Reads one row-and-section flag, giving false when the row has no entry and passing
            /// false as the fallback for the pair.
            /// </summary>
            public bool HideFunction(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity rowKey, int sectionKey)
            {
                return ((Dictionary<AssignerRegularity, Dictionary<int,bool>>) this.versionCache[type]).ContainsKey(rowKey)
                       && ((Dictionary<int, bool>) this.versionCache[type][rowKey]).TryGetValueOrDefault<int, bool>(sectionKey, false);
            }

            
            /// <summary>
            /// Reads a section's flag, with false as the fallback for sections never toggled.
            /// </summary>
            public bool ResolveForm(AutomationStoreRecallFilterViewModelBase.FilterType type, AutoSection sectionKey)
            {
                return ((Dictionary<AutoSection, bool>) this.previousLog[type]).TryGetValueOrDefault<AutoSection, bool>(sectionKey, false);
            }
    
            
            /// <summary>
            /// Reads the whole-row flag, with false as the fallback for rows never toggled.
            /// </summary>
            public bool SearchDevice(AutomationStoreRecallFilterViewModelBase.FilterType type, AssignerRegularity rowKey)
            {
                return ((Dictionary<AssignerRegularity, bool>) this.rootManager[type]).TryGetValueOrDefault<AssignerRegularity, bool>(rowKey, false);
            }
            
            /// <summary>
            /// Per-filter state of the bulk column toggle, flipped by each successful ListEmulator.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType, bool> urlInitialized =
                new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType, bool>
                {
                    {AutomationStoreRecallFilterViewModelBase.FilterType.Store, false},
                    {AutomationStoreRecallFilterViewModelBase.FilterType.Recall, false}
                };
            
            /// <summary>
            /// Per-filter state of the bulk row toggle, flipped by each successful EditXmlFile.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType, bool> generatorID =
                new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType, bool>
                {
                    {AutomationStoreRecallFilterViewModelBase.FilterType.Store, false},
                    {AutomationStoreRecallFilterViewModelBase.FilterType.Recall, false}
                };
            
            /// <summary>
            /// Per-filter whole-row edited flags, changed by EnterList.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                System.Collections.Generic.Dictionary<AssignerRegularity, bool>> rootManager =
                new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                    System.Collections.Generic.Dictionary<AssignerRegularity, bool>>
                {
                    {
                        AutomationStoreRecallFilterViewModelBase.FilterType.Store,
                        new System.Collections.Generic.Dictionary<AssignerRegularity, bool>()
                    },
                    {
                        AutomationStoreRecallFilterViewModelBase.FilterType.Recall,
                        new System.Collections.Generic.Dictionary<AssignerRegularity, bool>()
                    }
                };
            
            /// <summary>
            /// Per-filter map from row to section number to edited flag, changed by the public
            /// DisposeSymbol.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                System.Collections.Generic.Dictionary<AssignerRegularity, System.Collections.Generic.Dictionary<int, bool>>>
                versionCache =
                    new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                        System.Collections.Generic.Dictionary<AssignerRegularity,
                            System.Collections.Generic.Dictionary<int, bool>>>
                    {
                        {
                            AutomationStoreRecallFilterViewModelBase.FilterType.Store,
                            new System.Collections.Generic.Dictionary<AssignerRegularity,
                                System.Collections.Generic.Dictionary<int, bool>>()
                        },
                        {
                            AutomationStoreRecallFilterViewModelBase.FilterType.Recall,
                            new System.Collections.Generic.Dictionary<AssignerRegularity,
                                System.Collections.Generic.Dictionary<int, bool>>()
                        }
                    };

            /// <summary>
            /// Per-filter section edited flags, changed by InsertEditor.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                System.Collections.Generic.Dictionary<AutoSection, bool>> previousLog =
                new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                    System.Collections.Generic.Dictionary<AutoSection, bool>>
                {
                    {
                        AutomationStoreRecallFilterViewModelBase.FilterType.Store,
                        new System.Collections.Generic.Dictionary<AutoSection, bool>()
                    },
                    {
                        AutomationStoreRecallFilterViewModelBase.FilterType.Recall,
                        new System.Collections.Generic.Dictionary<AutoSection, bool>()
                    }
                };
            
            /// <summary>
            /// Sections whose latest setup-tree toggle left them on; ListEmulator skips these.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                System.Collections.Generic.List<AutoSection>> generatorCollection =
                new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                    System.Collections.Generic.List<AutoSection>>
                {
                    {
                        AutomationStoreRecallFilterViewModelBase.FilterType.Store,
                        new System.Collections.Generic.List<AutoSection>()
                    },
                    {
                        AutomationStoreRecallFilterViewModelBase.FilterType.Recall,
                        new System.Collections.Generic.List<AutoSection>()
                    }
                };
            
            /// <summary>
            /// Per-filter map from row to the section numbers that setup-tree toggles left on, with
            /// ALL_SETUP_ID standing for the whole row; the private DisposeSymbol skips these, and
            /// DisposeTemplate prunes them.
            /// </summary>
            private readonly System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                System.Collections.Generic.Dictionary<AssignerRegularity, System.Collections.Generic.List<int>>>
                optionsDisposed =
                    new System.Collections.Generic.Dictionary<AutomationStoreRecallFilterViewModelBase.FilterType,
                        System.Collections.Generic.Dictionary<AssignerRegularity,
                            System.Collections.Generic.List<int>>>
                    {
                        {
                            AutomationStoreRecallFilterViewModelBase.FilterType.Store,
                            new System.Collections.Generic.Dictionary<AssignerRegularity,
                                System.Collections.Generic.List<int>>()
                        },
                        {
                            AutomationStoreRecallFilterViewModelBase.FilterType.Recall,
                            new System.Collections.Generic.Dictionary<AssignerRegularity,
                                System.Collections.Generic.List<int>>()
                        }
                    };
            /// <summary>
            /// Scratch list of sections already handled in one ListEmulator run.
            /// </summary>
            private readonly System.Collections.Generic.List<AutoSection> namesToken =
                new System.Collections.Generic.List<AutoSection>();

            /// <summary>
            /// Scratch list of section numbers shared by DisposeTemplate and the private
            /// DisposeSymbol.
            /// </summary>
            private readonly System.Collections.Generic.List<int> rootNode = new System.Collections.Generic.List<int>();
        /// <summary>
        /// A null event from ReplaceEditorAndDeleteImage makes every caller return without changes;
        /// AllocateQueueAndDeleteImage is called with the toggled filter after each bulk toggle
        /// that runs to the end.
        /// </summary>
        public interface IFilterEditTrackerHost
        {
            PRIRORA.Severity.SeverityTraceSource Trace { get; }
            SceneFilterValueEventArgs ReplaceEditorAndDeleteImage();
            bool AllocateQueueAndDeleteImage(AutomationStoreRecallFilterViewModelBase.FilterType type);
        }
    }

    }
