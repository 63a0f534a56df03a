// Stand-in for the device's notification manager (Arp.System.Nm.Services.INotificationManagerService)
// and notification logger (Arp.Services.NotificationLogger.Services.INotificationLoggerService2) of
// the RSC provider "Arp": notifications sent to the manager are stored in memory by the logger.
using System;
using System.Collections.Generic;
using System.Linq;
using Arp.Services.NotificationLogger.Services;
using Arp.System.Nm.Services;

namespace Stubs.Runtime
{
    /// <summary>
    /// Notification names with ids from 1 in the order registered; a sent notification goes to the
    /// logger
    /// </summary>
    internal class NotificationManagerService : INotificationManagerService
    {
        private class Registration
        {
            public string NotificationName;
            public string SenderName;
            public Severity Severity;
            public string PayloadTypeName;
        }

        private readonly List<Registration> registrations = new List<Registration>();
        private readonly NotificationLoggerService logger;

        public NotificationManagerService(NotificationLoggerService logger)
        {
            this.logger = logger;
        }

        public uint[] GetAllKnownNotificationNameIds()
        {
            return Enumerable.Range(1, registrations.Count).Select(id => (uint)id).ToArray();
        }

        public string GetNotificationName(uint notificationNameId)
        {
            return notificationNameId >= 1 && notificationNameId <= registrations.Count ? registrations[(int)notificationNameId - 1].NotificationName : null;
        }

        /// <summary>
        /// Id of the name; a name registered before keeps its id
        /// </summary>
        public uint RegisterNotification(string notificationName, string senderName, Severity severity, string payloadTypeName)
        {
            int index = registrations.FindIndex(r => r.NotificationName == notificationName);
            if (index < 0)
            {
                registrations.Add(new Registration { NotificationName = notificationName, SenderName = senderName, Severity = severity, PayloadTypeName = payloadTypeName });
                index = registrations.Count - 1;
            }
            return (uint)index + 1;
        }

        /// <summary>
        /// Store the notification with the logger; an unknown id is dropped
        /// </summary>
        public void SendNotification(uint notificationNameId, DateTime timestamp, string payload)
        {
            if (notificationNameId >= 1 && notificationNameId <= registrations.Count)
            {
                Registration registration = registrations[(int)notificationNameId - 1];
                logger.Store(new StoredNotification2
                {
                    NotificationNameId = notificationNameId,
                    NotificationName = registration.NotificationName,
                    SenderName = registration.SenderName,
                    Severity = registration.Severity,
                    TimeStamp = timestamp,
                    PayloadTypeName = registration.PayloadTypeName,
                    Payload = payload,
                });
            }
        }
    }

    /// <summary>
    /// One archive, "Default", with the notifications in memory and ids from 1. The filter selects
    /// by id only: FirstId to LastId, a LastId of 0 having no upper bound. Sort order 0 is by
    /// ascending id, any other by descending id; a limit above 0 caps the count.
    /// </summary>
    internal class NotificationLoggerService : INotificationLoggerService2
    {
        private const string Archive = "Default";

        private readonly List<StoredNotification2> notifications = new List<StoredNotification2>();
        private ulong lastId;

        internal void Store(StoredNotification2 notification)
        {
            notification.Archive = Archive;
            notification.Id = ++lastId;
            notifications.Add(notification);
        }

        public StoredNotification2[] ReadStoredNotifications(string[] archives, NotificationFilter2 filter, int limit, SortOrder sortOrder, bool includePayloadXml)
        {
            IEnumerable<StoredNotification2> selected = notifications.Where(n => Matches(n, archives, filter));
            if ((int)sortOrder != 0)
            {
                selected = selected.Reverse();
            }
            if (limit > 0)
            {
                selected = selected.Take(limit);
            }
            return selected.ToArray();
        }

        public int DeleteNotifications(string[] archives, NotificationFilter2 filter)
        {
            return notifications.RemoveAll(n => Matches(n, archives, filter));
        }

        public string[] GetArchiveNames()
        {
            return new[] { Archive };
        }

        private static bool Matches(StoredNotification2 notification, string[] archives, NotificationFilter2 filter)
        {
            return archives.Contains(notification.Archive)
                && notification.Id >= filter.FirstId && (filter.LastId == 0 || notification.Id <= filter.LastId);
        }
    }
}
