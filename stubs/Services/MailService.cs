// Stand-in for the mail server (Melsatra.MailService): the mailbox is the file mail.json in the save
// folder (Application.persistentDataPath), a JSON list of mails; no file means no mail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Melsatra.MailService
{
  public class MailRewardInfo
  {
    /// <summary>"coin", "gem", "learning" (orbs) or "gem_no_ads".</summary>
    public string RewardType { get; set; }
    public long RewardValue { get; set; }
  }

  public class MailInfo
  {
    public string MailId { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public List<MailRewardInfo> RewardList { get; set; } = new List<MailRewardInfo>();
  }

  /// <summary>
  /// The player's mailbox. ServerMailService lists the same mails.
  /// </summary>
  public class MailService
  {
    public static MailService Instance { get; } = new MailService();

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "mail.json"); } }

    internal List<MailInfo> GetMails()
    {
      return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<MailInfo>>(File.ReadAllText(FilePath)) : new List<MailInfo>();
    }

    /// <summary>Takes the mail out of the file and answers it, or null when no mail has that id.</summary>
    public void RemoveMail(string mailId, Action<MailInfo> onRemoved)
    {
      List<MailInfo> mails = GetMails();
      MailInfo mailInfo = mails.Find(x => x.MailId == mailId);
      if (mailInfo != null)
      {
        mails.Remove(mailInfo);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(mails));
      }
      onRemoved(mailInfo);
    }
  }
}
