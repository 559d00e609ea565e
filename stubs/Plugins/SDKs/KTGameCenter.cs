// Stand-in for the KTGameCenter plug-in (Apple Game Center bridge, global namespace): a local
// player that signs in at once; achievements and scores are only logged and recorded in
// Submissions.
using System.Collections.Generic;

public class KTGameCenter
{
    private static KTGameCenter shared;

    // One line per submission: "achievement <id> <percent>" or "score <leaderboard> <score>".
    public static readonly List<string> Submissions = new List<string>();

    private bool authenticated;

    public static KTGameCenter SharedCenter()
    {
        if (shared == null)
            shared = new KTGameCenter();
        return shared;
    }

    public void Authenticate()
    {
        authenticated = true;
        UnityEngine.Debug.Log("KTGameCenter: local player " + PlayerId + " signed in");
    }

    /// <summary>
    /// The local player's id once Authenticate ran; empty before.
    /// </summary>
    public string PlayerId
    {
        get { return authenticated ? "G:localplayer" : string.Empty; }
    }

    public void SubmitAchievement(int percent, string achievementId, bool showBanner)
    {
        Submit("achievement " + achievementId + " " + percent);
    }

    public void SubmitScore(int score, string leaderboard)
    {
        Submit("score " + leaderboard + " " + score);
    }

    private static void Submit(string line)
    {
        UnityEngine.Debug.Log("KTGameCenter: " + line);
        Submissions.Add(line);
    }
}
