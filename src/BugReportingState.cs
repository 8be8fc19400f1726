/// <summary>
/// Bug-reporting states; Idle has value zero, so it is the default.
/// </summary>
public enum BugReportingState
{
	Idle,
	CreatingBugReport,
	ShowingForm,
	SubmittingForm
}
