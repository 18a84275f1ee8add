/// <summary>
/// Two static classes of shared values; PerformanceRecorder.Awake fills _forRec's path and sample
/// rate.
/// </summary>
public static class ForKeyEscape
{
    public static string CurrentMessege;
    public static int toCore;
    
}

public static class _forRec
{
	public static int SampleRate;
	public static string path;
    
}
