// Stand-in for the cloud save service (CloudService): "uploading" copies the save database into a
// local folder.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace VELTEVEX.Services
{
  public class CloudService
  {
    private readonly string _databasePath;
    private readonly string _cloudFolder;

    public CloudService(string databasePath, string cloudFolder)
    {
      _databasePath = databasePath;
      _cloudFolder = cloudFolder;
    }

    /// <summary>
    /// Copies the save database into the cloud folder and, on success, stores the save date in
    /// PlayerPrefs "last_cloud_save_date". Answers whether the copy was made.
    /// </summary>
    public void UploadDatabaseToCloud(Action<bool> onDone)
    {
      try
      {
        Directory.CreateDirectory(_cloudFolder);
        File.Copy(_databasePath, Path.Combine(_cloudFolder, Path.GetFileName(_databasePath)), true);
      }
      catch (IOException e)
      {
        Debug.Log("Cloud upload failed: " + e.Message);
        onDone(false);
        return;
      }
      PlayerPrefs.SetString("last_cloud_save_date", DateTime.Now.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture));
      PlayerPrefs.Save();
      Debug.Log("Cloud upload: " + _databasePath + " copied to " + _cloudFolder);
      onDone(true);
    }
  }
}
