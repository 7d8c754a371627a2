// Stand-in for the sign-in and leaderboard service (SocialService): sign-in is refused and no
// leaderboard is shown.
using System;
using UnityEngine;

namespace VELTEVEX.Services
{
  public class SocialService
  {
    /// <summary>True once signed in; sign-in is always refused here.</summary>
    public bool Inited { get; private set; }

    public void Init(Action<bool> onSignedIn)
    {
      Debug.Log("Social sign-in refused");
      onSignedIn(false);
    }

    public void ShowLeaderBoard()
    {
    }

    public void ReportLeaderBoardScore(string leaderboardId, long score)
    {
      Debug.Log("Social score " + score + " for " + leaderboardId);
    }
  }
}
