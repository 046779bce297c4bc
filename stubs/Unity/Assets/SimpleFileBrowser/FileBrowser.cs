// Stand-in for the SimpleFileBrowser store asset: no dialog is shown. The environment variable RPGSUITE_PICK names
// the file (or folder) the user picks, relative paths taken from the dialog's initial folder; unset or empty means
// the user cancels. With multi-selection allowed it may list several paths joined by Path.PathSeparator.
// The dialog closes on the next frame (HeadlessPlayer.RunOnMainThread), where Success/Result are set and the
// callback runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public const string PickVariable = "RPGSUITE_PICK";

        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public enum Permission { Denied = 0, Granted = 1 }

        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = new HashSet<string>(
                    extensions.Select(e => e.StartsWith(".") ? e : "." + e), StringComparer.OrdinalIgnoreCase);
            }
        }

        static readonly List<Filter> filters = new List<Filter>();
        static readonly HashSet<string> excludedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly List<KeyValuePair<string, string>> quickLinks = new List<KeyValuePair<string, string>>();

        public static bool IsOpen { get; private set; }
        public static bool Success { get; private set; }
        public static string[] Result { get; private set; } = new string[0];
        public static bool ShowAllFilesFilter { get; private set; } = true;
        public static IReadOnlyList<Filter> Filters => filters;
        public static Filter DefaultFilter { get; private set; }
        public static IReadOnlyCollection<string> ExcludedExtensions => excludedExtensions;
        /// <summary>(name, path) in the order added.</summary>
        public static IReadOnlyList<KeyValuePair<string, string>> QuickLinks => quickLinks;

        static FileBrowser()
        {
            HeadlessPlayer.OnReset += () =>
            {
                filters.Clear(); excludedExtensions.Clear(); quickLinks.Clear();
                IsOpen = false; Success = false; Result = new string[0];
                ShowAllFilesFilter = true; DefaultFilter = null;
            };
        }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            ShowAllFilesFilter = showAllFilesFilter;
            FileBrowser.filters.Clear();
            if (filters != null) FileBrowser.filters.AddRange(filters.Where(f => f != null));
            DefaultFilter = FileBrowser.filters.FirstOrDefault();
        }

        /// <summary>Each extension becomes a filter named after it.</summary>
        public static void SetFilters(bool showAllFilesFilter, params string[] filters)
        {
            SetFilters(showAllFilesFilter, (filters ?? new string[0]).Select(e => new Filter(e, e)).ToArray());
        }

        /// <summary>Selects the filter with this name or extension; false when there is none.</summary>
        public static bool SetDefaultFilter(string defaultFilter)
        {
            Filter f = filters.FirstOrDefault(x => string.Equals(x.name, defaultFilter, StringComparison.OrdinalIgnoreCase))
                       ?? filters.FirstOrDefault(x => defaultFilter != null && x.extensions.Contains(defaultFilter));
            if (f == null) return false;
            DefaultFilter = f;
            return true;
        }

        public static void SetExcludedExtensions(params string[] excludedExtensions)
        {
            FileBrowser.excludedExtensions.Clear();
            if (excludedExtensions != null) FileBrowser.excludedExtensions.UnionWith(excludedExtensions);
        }

        /// <summary>
        /// The icon argument is ignored here and nothing is drawn, unlike the real asset, which
        /// shows the link with its icon in the dialog's side bar.
        /// </summary>
        public static bool AddQuickLink(string name, string path, Sprite icon = null)
        {
            if (quickLinks.Any(l => l.Value == path)) return false;
            quickLinks.Add(new KeyValuePair<string, string>(name, path));
            return true;
        }

        /// <summary>
        /// Always Granted here, without asking; the real asset asks the user on Android.
        /// </summary>
        public static Permission RequestPermission() => Permission.Granted;

        /// <summary>
        /// The title and button text are ignored here and no window appears, whereas the real
        /// dialog shows both.
        /// </summary>
        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false,
            bool allowMultiSelection = false, string initialPath = null, string title = "Load", string loadButtonText = "Select")
            => Show(false, onSuccess, onCancel, folderMode, allowMultiSelection, initialPath);

        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false,
            bool allowMultiSelection = false, string initialPath = null, string title = "Save", string saveButtonText = "Save")
            => Show(true, onSuccess, onCancel, folderMode, allowMultiSelection, initialPath);

        /// <summary>Yield it from a coroutine; afterwards Success and Result tell the outcome.</summary>
        public static IEnumerator WaitForLoadDialog(bool folderMode = false, bool allowMultiSelection = false,
            string initialPath = null, string title = "Load", string loadButtonText = "Select")
        {
            ShowLoadDialog(null, null, folderMode, allowMultiSelection, initialPath, title, loadButtonText);
            return new WaitUntil(() => !IsOpen);
        }

        public static IEnumerator WaitForSaveDialog(bool folderMode = false, bool allowMultiSelection = false,
            string initialPath = null, string title = "Save", string saveButtonText = "Save")
        {
            ShowSaveDialog(null, null, folderMode, allowMultiSelection, initialPath, title, saveButtonText);
            return new WaitUntil(() => !IsOpen);
        }

        /// <summary>False when a dialog is already open (one at a time).</summary>
        static bool Show(bool save, OnSuccess onSuccess, OnCancel onCancel, bool folderMode, bool multi, string initialPath)
        {
            if (IsOpen) return false;
            IsOpen = true;
            string[] picked = Pick(save, folderMode, multi, initialPath);
            HeadlessPlayer.RunOnMainThread(() =>
            {
                if (!IsOpen) return; // reset meanwhile
                Success = picked != null;
                Result = picked ?? new string[0];
                IsOpen = false;
                if (Success) onSuccess?.Invoke(picked);
                else onCancel?.Invoke();
            });
            return true;
        }

        static string[] Pick(bool save, bool folderMode, bool multi, string initialPath)
        {
            string pick = Environment.GetEnvironmentVariable(PickVariable);
            if (string.IsNullOrWhiteSpace(pick)) return null;
            string[] parts = multi ? pick.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries) : new[] { pick };
            string baseDir = string.IsNullOrEmpty(initialPath) || !Directory.Exists(initialPath)
                ? Directory.GetCurrentDirectory() : initialPath;
            string[] paths = parts.Select(p => Path.GetFullPath(Path.Combine(baseDir, p.Trim()))).ToArray();
            foreach (string p in paths)
            {
                string why = Refusal(p, save, folderMode);
                if (why != null)
                {
                    Debug.LogWarning("FileBrowser: " + p + " " + why + "; the dialog is cancelled");
                    return null;
                }
            }
            return paths;
        }

        static string Refusal(string path, bool save, bool folderMode)
        {
            if (folderMode)
            {
                if (!save && !Directory.Exists(path)) return "is no folder";
                if (save && File.Exists(path)) return "is a file";
                return null;
            }
            if (Directory.Exists(path)) return "is a folder";
            if (!save && !File.Exists(path)) return "does not exist";
            if (save && !Directory.Exists(Path.GetDirectoryName(path))) return "is in no existing folder";
            string name = Path.GetFileName(path);
            if (excludedExtensions.Any(e => name.EndsWith(e, StringComparison.OrdinalIgnoreCase))) return "has an excluded extension";
            if (!ShowAllFilesFilter && filters.Count > 0 &&
                !filters.Any(f => f.extensions.Any(e => name.EndsWith(e, StringComparison.OrdinalIgnoreCase))))
                return "matches none of the filters";
            return null;
        }
    }

    public static class FileBrowserHelpers
    {
        /// <summary>
        /// This is a plain File call, while the real helper also accepts Android Storage Access
        /// Framework paths.
        /// </summary>
        public static byte[] ReadBytesFromFile(string sourcePath) => File.ReadAllBytes(sourcePath);

        public static void WriteBytesToFile(string targetPath, byte[] bytes) => File.WriteAllBytes(targetPath, bytes);
    }
}
