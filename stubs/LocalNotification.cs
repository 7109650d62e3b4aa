// Stand-in for the phone's local notification plugin: keeps the pending notifications and prints
// each one it schedules and cancels.
using System;
using System.Collections.Generic;

public static class LocalNotification
{
    static readonly Dictionary<int, string> pending = new Dictionary<int, string>();

    public static void SendNotification(int id, long delaySeconds, string title, string message)
    {
        pending[id] = title + ": " + message;
        Console.WriteLine("notification " + id + " in " + delaySeconds + " s: " + pending[id]);
    }

    public static void CancelNotification(int id)
    {
        pending.Remove(id);
        Console.WriteLine("notification " + id + " cancelled");
    }
}
