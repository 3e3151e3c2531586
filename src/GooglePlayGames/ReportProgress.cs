/*
 * Delegate that reports a double progress value for an id and hands a bool result to a callback.
 */
using System;

namespace GooglePlayGames {
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
