/*
 * Turns events of a Quartz scheduler into entries in the connector's message log, each written
 * through MessageLogEvent.addMessage under one shared source name. Every callback does its work
 * synchronously and returns Task.CompletedTask, so the cancellation tokens go unused. Six events
 * are written: job scheduling, unscheduling, trigger finalizing, scheduler errors, shutdown and
 * clearing of scheduling data. The pause, resume, add, delete, interrupt, standby, starting,
 * started and shutting-down callbacks exist only to satisfy ISchedulerListener and log nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Quartz;

namespace ConnectorLibrary
{
    /// <summary>
    /// Listens to the connector's scheduler of data exports (registered by
    /// ConnectorHostConfig.reloadScheduleDataExports) and writes its events to the connector's log:
    /// scheduler errors as errors, the scheduling and ending of export jobs as debug messages.
    /// </summary>
    public class AdaptorDataSchedulerListener : ISchedulerListener
    {
        /// <summary>
        /// Every entry this listener writes carries this source, so its messages can be told apart
        /// from the rest of the connector's log.
        /// </summary>
        private const string LOG_SOURCE = "Connector Scheduler";

        public Task JobScheduled(ITrigger trigger, CancellationToken cancellationToken = default(CancellationToken))
        {
            // GetNextFireTimeUtc gives a nullable time. When the trigger has no further run,
            // string concatenation turns the null into empty text, so the entry ends with "Next
            // run: " and nothing after it.
            MessageLogEvent.addMessage(LOG_SOURCE, "A data export job has been scheduled.", "Job: " + trigger.JobKey + " Trigger: " + trigger.Key + " Next run: " + trigger.GetNextFireTimeUtc(), MessageLogEvent.DEBUG);
            return Task.CompletedTask;
        }

        public Task JobUnscheduled(TriggerKey triggerKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only the trigger key is passed to this callback, not the trigger or its job, so the
            // detail names the trigger alone.
            MessageLogEvent.addMessage(LOG_SOURCE, "A data export job has been unscheduled.", "Trigger: " + triggerKey, MessageLogEvent.DEBUG);
            return Task.CompletedTask;
        }

        public Task TriggerFinalized(ITrigger trigger, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Quartz raises this once a trigger has no more fire times, for example a one-shot
            // trigger after its single run.
            MessageLogEvent.addMessage(LOG_SOURCE, "A data export job will not run again.", "Job: " + trigger.JobKey + " Trigger: " + trigger.Key, MessageLogEvent.DEBUG);
            return Task.CompletedTask;
        }

        /// <summary>
        /// From here through JobsResumed the callbacks log nothing. Each still returns a finished
        /// task rather than null, because awaiting a null Task throws.
        /// </summary>
        public Task TriggerPaused(TriggerKey triggerKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task TriggersPaused(string triggerGroup, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task TriggerResumed(TriggerKey triggerKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task TriggersResumed(string triggerGroup, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobAdded(IJobDetail jobDetail, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobDeleted(JobKey jobKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobPaused(JobKey jobKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobInterrupted(JobKey jobKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobsPaused(string jobGroup, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobResumed(JobKey jobKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobsResumed(string jobGroup, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task SchedulerError(string msg, SchedulerException cause, CancellationToken cancellationToken = default(CancellationToken))
        {
            // cause may be null, and then the detail is msg alone. Otherwise " Error: " and the
            // exception's message are appended, for example "Job failed" becomes "Job failed
            // Error: timeout".
            MessageLogEvent.addMessage(LOG_SOURCE, "An error occurred in the connector's scheduler of data exports.", msg + (cause != null ? " Error: " + cause.Message : ""), MessageLogEvent.ERROR);
            return Task.CompletedTask;
        }

        public Task SchedulerInStandbyMode(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task SchedulerStarted(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task SchedulerStarting(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task SchedulerShutdown(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Shutdown has no detail to report, so an empty string is passed rather than null.
            MessageLogEvent.addMessage(LOG_SOURCE, "The connector's scheduler of data exports has shut down.", "", MessageLogEvent.DEBUG);
            return Task.CompletedTask;
        }

        public Task SchedulerShuttingdown(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task SchedulingDataCleared(CancellationToken cancellationToken = default(CancellationToken))
        {
            // One entry is written for the whole clear, and the removed jobs are not named in it.
            MessageLogEvent.addMessage(LOG_SOURCE, "The scheduled data export jobs have been cleared.", "", MessageLogEvent.DEBUG);
            return Task.CompletedTask;
        }
    }
}
