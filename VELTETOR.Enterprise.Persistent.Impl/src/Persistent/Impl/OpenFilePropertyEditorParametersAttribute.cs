/*
 * Carries the settings for a file or folder picker on a property. File mode uses a filter and
 * directory options; folder mode uses a folder flag, a message, a path variant and a dialog style.
 * Each constructor fills one group, and the setters cover the rest.
 */
using DevExpress.Utils.Filtering;
using VELTETOR.Enterprise.UI.Dialogs;
using System;
using System.Security;

namespace VELTETOR.Enterprise.Persistent.Impl;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class OpenFilePropertyEditorParametersAttribute : FilterAttribute
{
    public string? Filter { get; set; }
    public bool RestoreDirectory { get; set; }
    public string? InitialDirectory { get; set; }


    public bool IsFolderPicker { get; set; }
    public string? FolderDialogMessage { get; set; }

    /// <summary>
    /// Folder dialog returns value with trailing directory separator by default.
    /// This mode changes this behaviour so no directory separator will be used at the end of file path. 
    /// </summary>
    public FilePathVariant FilePathVariant { get; set; }

    public FolderBrowserDialogStyle DialogStyle { get; set; }

    public OpenFilePropertyEditorParametersAttribute()
    {
        this.IsFolderPicker = false;
        this.DialogStyle = FolderBrowserDialogStyle.Default;
    }

    /// <summary>
    /// This constructor leaves DialogStyle unset, while the parameterless one sets
    /// FolderBrowserDialogStyle.Default explicitly.
    /// </summary>
    public OpenFilePropertyEditorParametersAttribute(bool isFolderPicker, FilePathVariant filePathVariant, string folderDialogMessage)
    {
        this.IsFolderPicker = isFolderPicker;
        this.FolderDialogMessage = folderDialogMessage;
        this.FilePathVariant = filePathVariant;
    }

    public OpenFilePropertyEditorParametersAttribute(string filter, bool restoreDirectory, string initialDirectory)
    {
        // File mode: IsFolderPicker is forced off.
        this.IsFolderPicker = false;

        this.Filter = filter;
        this.RestoreDirectory = restoreDirectory;
        this.InitialDirectory = initialDirectory;
    }
}
