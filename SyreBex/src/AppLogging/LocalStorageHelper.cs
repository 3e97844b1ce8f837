using System;
using System.IO;

namespace SyreBex.AppLogging
{
  /// <summary>
  /// Resolves log file paths under one folder. The folder is created lazily, at most once per
  /// process.
  /// </summary>
  public static class LocalStorageHelper
  {
    private static bool _localStorageFolderCreated = false;

    // sets a local storage directory that is used to store application exception logs etc. This must be set by the using app. Examples below:
    //! ! non xamarin: Environment.CurrentDirectory = {path to executable binary}
    //! ! IOS: System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "LocalStorage");
    //! ! Android: System.IO.Path.Combine(context.FilesDir.Path, "LocalStorage");
    private static string _localStorageFolder = "LocalStorage"; // default value is the relative "LocalStorage" folder in the binary output folder

    /// <summary>
    /// Any exception is swallowed. In that case the folder and the flag keep their previous values.
    /// A null or empty folder is still assigned and the flag is set, so ForPath will not try to
    /// create it afterwards.
    /// </summary>
    public static void SetLocalStorageFolder(string folder)
    {
      try
      {
        // erroring here on IOS so wrapped in try catch
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
          Directory.CreateDirectory(folder);
        }
        _localStorageFolder = folder;
        _localStorageFolderCreated = true;
      }
      catch (Exception)
      {

      }
    }

    /// <summary>
    /// The first call creates the folder if SetLocalStorageFolder has not already done so. A
    /// relative folder resolves against the current directory.
    /// </summary>
    public static string ForPath(string filePath)
    {
      if (!_localStorageFolderCreated)
      {
        if (!Directory.Exists(_localStorageFolder))
        {
          Directory.CreateDirectory(_localStorageFolder);
        }
        _localStorageFolderCreated = true;
      }
      return Path.Combine(_localStorageFolder, filePath);
    }
  }
}
