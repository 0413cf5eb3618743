/*
 * Read-only inputs for scheduling a notification: fire date, schedulable flag and priority.
 */
using System;

public interface INotificationSchedulerInput
{
	DateTime DateToFire { get; }

	bool IsSchedulable { get; }

	int Priority { get; }
}
