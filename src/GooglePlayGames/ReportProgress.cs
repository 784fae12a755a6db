/*
 * Delegate that reports progress for an id and calls back with a bool.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
