namespace SRDebugger.Services
{
	/// <summary>
	/// This is a struct, so a default frame has all four times at zero.
	/// </summary>
	public struct ProfilerFrame
	{
		public double FrameTime;
		public double OtherTime;
		public double RenderTime;
		public double UpdateTime;
	}
	
	/// <summary>
	/// AverageFrameTime and LastFrameTime are floats, while ProfilerFrame stores its times as
	/// doubles.
	/// </summary>
	public interface IProfilerService
    {
        /// <summary>
        /// Gets the average time to compute a frame.
        /// </summary>
        /// <value>The average frame time.</value>
        float AverageFrameTime { get; }

        /// <summary>
        /// Gets the time to compute the last frame.
        /// </summary>
        /// <value>The last frame time.</value>
        float LastFrameTime { get; }

		/// <summary>
		/// Gets the frame profiler buffer.
		/// </summary>
		/// <value>The frame buffer.</value>
		CircularBuffer<ProfilerFrame> FrameBuffer { get; }
   }
}
