/*
 * Wraps a nested serializable RewardedVideo that holds the availableInMs and remainingVideo ints.
 */
using System;

[Serializable]
public class RewardedVideoClassF
{
    public RewardedVideo rewardedVideo;

    [Serializable]
    public class RewardedVideo
    {
        public int availableInMs;
        public int remainingVideo;
    }
}
