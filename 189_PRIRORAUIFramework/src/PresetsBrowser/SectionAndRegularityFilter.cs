/*
 * Filters file browser nodes by preset section and regularity: directories pass as they are, and
 * files pass only when their metadata is preset metadata compatible with both current settings.
 * Each setter stores one value and raises FilterParametersChanged, so subscribers can run
 * GetFilteredNodes again.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.UIFramework.PresetsBrowser;

/// <summary>
/// Class that contains magic void funcitions to change the state of whether a filesystemnodeviewmodel matches certain regularity or section filters
/// </summary>
public class SectionAndRegularityFilter : IFileSystemTreeNodeFilter
{
    /// <summary>
    /// Both criteria keep their type's default value until the matching setter runs, and
    /// GetFilteredNodes reads them again on every call.
    /// </summary>
    private AssignerRegularity _regularity;
    private PresetUISection _section;

    public event EventHandler FilterParametersChanged;

    public IEnumerable<FileSystemNodeViewModel> GetFilteredNodes(IEnumerable<FileSystemNodeViewModel> theNodes)
    {
        // A new list is built on each call, and the input sequence is left unchanged.
        var filteredNodes = new List<FileSystemNodeViewModel>();

        foreach (var fileSystemNodeViewModel in theNodes)
        {
            // Directories are kept without any metadata check.
            if (fileSystemNodeViewModel.IsDir)
            {
                filteredNodes.Add(fileSystemNodeViewModel);
                continue;
            }

            // Files whose metadata is not PathPresetFileMetadata are dropped, along with presets
            // that fail the compatibility check.
            if (fileSystemNodeViewModel.Metadata.OriginalMetadata is PathPresetFileMetadata metadata
                && PresetUISectionDisplayUtils.PresetDataIsCompatible(metadata, _section, _regularity))
            {
                filteredNodes.Add(fileSystemNodeViewModel);
            }
        }

        return filteredNodes;
    }

    public void SetRegularityFilter(AssignerRegularity regularity)
    {
        _regularity = regularity;
        // The event fires on every call, even when the value is unchanged.
        UpdateReference();
    }

    public void SetSectionFilter(PresetUISection section)
    {
        _section = section;
        UpdateReference();
    }

    private void UpdateReference()
    {
        FilterParametersChanged?.Invoke(this, EventArgs.Empty);
    }
}
