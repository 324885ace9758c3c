namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    //
    // Summary:
    //     Indicates whether video with audio, video only, or still images should be captured.
    public enum CaptureMode
    {
        //
        // Summary:
        //     Still images should be captured.
        Still = 0,
        //
        // Summary:
        //     Video only should be captured.
        VideoOnly = 1,
        //
        // Summary:
        //     Video with audio should be captured.
        VideoWithAudio = 2,
    }
}
