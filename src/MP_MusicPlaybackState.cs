/// <summary>
/// Music playback states with explicit values from 0 (Stopped) to 5 (SeekingBackward).
/// </summary>
public enum MP_MusicPlaybackState 
{
	Stopped = 0, 
    Playing = 1, 
    Paused = 2, 
    MPMInterrupted = 3, 
    SeekingForward= 4, 
    SeekingBackward = 5
}
