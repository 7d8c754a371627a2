// Stand-in for the mail server (Melsatra.MailService): the mails are held in memory, none until a
// test adds one.
using System;
using System.Collections.Generic;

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

    private readonly List<MailInfo> _mails = new List<MailInfo>();

    /// <summary>For tests: puts a mail into the mailbox.</summary>
    public void AddMail(MailInfo mailInfo)
    {
      _mails.Add(mailInfo);
    }

    internal List<MailInfo> GetMails()
    {
      return new List<MailInfo>(_mails);
    }

    /// <summary>Removes the mail and answers it, or null when no mail has that id.</summary>
    public void RemoveMail(string mailId, Action<MailInfo> onRemoved)
    {
      MailInfo mailInfo = _mails.Find(x => x.MailId == mailId);
      if (mailInfo != null)
      {
        _mails.Remove(mailInfo);
      }
      onRemoved(mailInfo);
    }
  }
}
