using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.SignalRInterface;

namespace MELDERIA.IxleRex.Core.Models;

/// <summary>
/// Provide arguments when the job list changes.
/// </summary>
public class JobChangedEventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="JobChangedEventArgs"/> class.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="jobId">The job id.</param>
    private JobChangedEventArgs(JobChangedType type, string jobId)
    {
        // The private constructor fixes the change type, so each public constructor stands for
        // exactly one type and fills only the property that belongs to it.
        Type = type;
        JobId = jobId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="JobChangedEventArgs"/> class.
    /// </summary>
    /// <param name="jobId">The job id.</param>
    public JobChangedEventArgs(string jobId) : this(JobChangedType.Completed, jobId)
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="JobChangedEventArgs"/> class.
    /// </summary>
    /// <param name="jobData">The job data.</param>
    public JobChangedEventArgs(CloudJobData jobData) : this(JobChangedType.Added, jobData.JobId)
    {
        JobData = jobData;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="JobChangedEventArgs"/> class.
    /// </summary>
    /// <param name="jobId">The job Id.</param>
    /// <param name="errorMessage">The error message.</param>
    public JobChangedEventArgs(string jobId, string errorMessage) : this(JobChangedType.Failed, jobId)
    {
        ErrorMessage = errorMessage;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="JobChangedEventArgs"/> class.
    /// </summary>
    /// <param name="progressMessage">The progress message.</param>
    public JobChangedEventArgs(ProgressMessage progressMessage) : this(JobChangedType.Updated, progressMessage.JobId)
    {
        ProgressMessage = progressMessage;
    }

    /// <summary>
    /// Gets the type of the job change.
    /// </summary>
    public JobChangedType Type { get; }

    /// <summary>
    /// The cloud job id.
    /// </summary>
    public string JobId { get; }

    /// <summary>
    /// Gets the job data.
    /// </summary>
    public CloudJobData JobData { get; }

    /// <summary>
    /// Gets the error message.
    /// </summary>
    public string ErrorMessage { get; }

    /// <summary>
    /// The progress message.
    /// </summary>
    public ProgressMessage ProgressMessage { get; }
}
