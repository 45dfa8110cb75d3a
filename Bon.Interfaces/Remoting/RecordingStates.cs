using System;
using System.Runtime.InteropServices;


namespace Bon.Remoting
{
    /// <summary>
    /// Recording states.
    /// </summary>
    [Guid("54705593-2914-4884-8D36-686CBD9AB843")]
    [ComVisible(true)]
    [Serializable]
    public enum RecordingStates : int
    {
        /// <summary>
        /// State of waiting.
        /// </summary>
        Waiting = 0,

        /// <summary>
        /// State of manual recording.
        /// </summary>
        RecordingForManualStart = 1,

        /// <summary>
        /// State of recording for registered program.
        /// </summary>
        RecordingForRegisterdProgram = 2,

        /// <summary>
        /// State of stopped for manual recording.
        /// </summary>
        RecordingStoppedForManual = 3,

        /// <summary>
        /// State of aborted.
        /// </summary>
        RecordingAborted = 4,

        /// <summary>
        /// State of finished.
        /// </summary>
        RecordingFnished = 5,
    }
}
