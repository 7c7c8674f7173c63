using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using System;


namespace MELDERIA.IxleRex.ViewModels.Notifications
{
	/// <summary>
	/// Represents a Map cloud job
	/// </summary>
	public class CloudJobMap : CloudJob
	{
		/// <summary>
		/// Creates a new instance of this class
		/// </summary>
		/// <param name="languageResourceManager"></param>
		/// <param name="jobId"></param>
		/// <param name="jobTitle"></param>
		/// <param name="jobName"></param>
		/// <param name="boundaryHandle"></param>
		/// <param name="boundaryHandleValue"></param>
		/// <param name="timeStamp"></param>
		public CloudJobMap(ILanguageResourceManager languageResourceManager, string jobId, string jobTitle, string jobName, string boundaryHandle, long? boundaryHandleValue, DateTime timeStamp, int numberOfTasks = 0)
			: base(languageResourceManager, jobId, jobTitle, jobName, boundaryHandle, boundaryHandleValue, timeStamp, numberOfTasks)
		{
			// Split always returns at least one element, so this holds for any non-null name. A
			// null name throws here.
			if (jobName.Split('_').Length >= 1)
			{
				// The key is the text before the first underscore, for example "abc_12_x" gives
				// "abc". A name without an underscore becomes the key as a whole.
				this.JobKey = jobName.Split('_')[0];
			}
		}

		/// <summary>
		/// Gets/sets the cloud job type
		/// </summary>
		public override CloudJobType Type => CloudJobType.Map;
	}
}
