namespace UIAGERTHRUST.Audio
{
    /// <summary>
    /// Sent through the Hub to ask the AudioManager to play the clip named by Clip.
    /// </summary>
    public class MsgPlaySound
    {
        public ClipID Clip { get; private set; }

        public MsgPlaySound(ClipID clip)
        {
            Clip = clip;
        }
    }
}
