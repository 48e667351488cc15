// Stands in for the MeBlue Local Notification plugin: nothing is shown; each scheduled notification is
// kept in Scheduled until it is cancelled (a new one with the same id replaces the old one).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeBlueLocalNotification
{
    public class LocalNotification
    {
        public static readonly List<LocalNotification> Scheduled = new List<LocalNotification>();

        public int id;
        public TimeSpan delay;
        public DateTime time;
        public string title;
        public string message;

        public static void SendNotification(int id, TimeSpan delay, string title, string message, Color color,
            bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel)
        {
            CancelNotification(id);
            Scheduled.Add(new LocalNotification
            {
                id = id, delay = delay, time = DateTime.Now + delay, title = title, message = message
            });
        }

        public static void CancelNotification(int id)
        {
            Scheduled.RemoveAll(n => n.id == id);
        }

        public static void CancelAllNotification()
        {
            Scheduled.Clear();
        }
    }
}
