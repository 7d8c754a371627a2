// Stand-in for the mail server's list service (ServerMailService): it answers the mails in the
// mailbox file kept by Melsatra.MailService.MailService.
using System;
using System.Collections.Generic;
using Melsatra.MailService;

namespace VELTEVEX.Services
{
  public class ServerMailService
  {
    /// <summary>Answers the mails now in the mailbox file; there is no server to refresh from.</summary>
    public void GetMailList(Action<List<MailInfo>> onLoaded, bool refresh)
    {
      onLoaded(MailService.Instance.GetMails());
    }
  }
}
