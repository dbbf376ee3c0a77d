/*
 * Commands exchanged over the pipe. The first entries have explicit values 1 to 6; later ones
 * count on from there (StopUploading is 7, StartUploading 8), so inserting or reordering entries
 * changes values both sides must share.
 */
namespace RemoteStudioComm
{
    public enum RemoteStudioCommand
    {
        Unknown=0,
        
        IsRecording=1,
        StartRecording=2,
        StopRecordingAndSave=3,
        StopRecordingAndBin=4,
        GetRecordingStats=5,

        IsUploading=6,
        StopUploading,
        StartUploading,

        SkypeTXRenderFrame, 
        StudioRenderFrame, 

        RestartAllButStudio, 
        ResumeSkypeTX, 
        SuspendSkypeTX, 
        IsSkypeTXInACall,
        
        SendObject, 

        VideoConfMode, 
        VideoConfView,
        VideoConfFocusPerson,
        VideoConfRestartStream,
        VideoConfCountPersons,

        StudioUnmuteVideo,
		StudioUnmuteAudio,
		StudioMuteVideo,
		StudioMuteAudio,

		ForceStudioUnmuteVideo,
		ForceStudioUnmuteAudio,

		GetStudioMuteState
    }
}
