// Stand-in for Abp.Zero (not served): EF6-backed INotificationStore on ABP's own notification entities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Notifications;

namespace Abp.Zero.Notifications
{
    /// <summary>
    /// Keeps notification records, per-tenant and per-user notification rows, and subscriptions in
    /// four injected repositories, and answers ABP's notification queries from them. Each
    /// synchronous method does the work, and its Async twin calls it and wraps the result in a
    /// finished task. Tenant and user are matched by explicit TenantId and UserId conditions in
    /// each query. Three private helpers are shared: QuerySubscriptions matches name and entity,
    /// ForTargets narrows by notifier, and UserNotificationsOf builds the state and date filter
    /// used for deleting, counting and paging.
    /// </summary>
    [UnitOfWork]
    public class NotificationStore : INotificationStore
    {
        private readonly IRepository<NotificationInfo, Guid> _notificationRepository;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotificationRepository;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotificationRepository;
        private readonly IRepository<NotificationSubscriptionInfo, Guid> _subscriptionRepository;

        public NotificationStore(
            IRepository<NotificationInfo, Guid> notificationRepository,
            IRepository<TenantNotificationInfo, Guid> tenantNotificationRepository,
            IRepository<UserNotificationInfo, Guid> userNotificationRepository,
            IRepository<NotificationSubscriptionInfo, Guid> subscriptionRepository)
        {
            _notificationRepository = notificationRepository;
            _tenantNotificationRepository = tenantNotificationRepository;
            _userNotificationRepository = userNotificationRepository;
            _subscriptionRepository = subscriptionRepository;
        }

        public virtual void InsertSubscription(NotificationSubscriptionInfo subscription)
        {
            _subscriptionRepository.Insert(subscription);
        }

        /// <summary>
        /// Each Async method here runs its synchronous twin on the calling thread and returns an
        /// already completed task. Abp.Zero's own store instead awaits the repositories' async
        /// calls.
        /// </summary>
        public virtual Task InsertSubscriptionAsync(NotificationSubscriptionInfo subscription)
        {
            InsertSubscription(subscription);
            return Task.CompletedTask;
        }

        public virtual void DeleteSubscription(UserIdentifier user, string notificationName, string entityTypeName, string entityId)
        {
            _subscriptionRepository.Delete(s => s.TenantId == user.TenantId && s.UserId == user.UserId
                && s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId);
        }

        public virtual Task DeleteSubscriptionAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId)
        {
            DeleteSubscription(user, notificationName, entityTypeName, entityId);
            return Task.CompletedTask;
        }

        public virtual void InsertNotification(NotificationInfo notification)
        {
            _notificationRepository.Insert(notification);
        }

        public virtual Task InsertNotificationAsync(NotificationInfo notification)
        {
            InsertNotification(notification);
            return Task.CompletedTask;
        }

        public virtual NotificationInfo GetNotificationOrNull(Guid notificationId)
        {
            return _notificationRepository.FirstOrDefault(notificationId);
        }

        public virtual Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId)
        {
            return Task.FromResult(GetNotificationOrNull(notificationId));
        }

        public virtual void InsertUserNotification(UserNotificationInfo userNotification)
        {
            _userNotificationRepository.Insert(userNotification);
        }

        public virtual Task InsertUserNotificationAsync(UserNotificationInfo userNotification)
        {
            InsertUserNotification(userNotification);
            return Task.CompletedTask;
        }

        public virtual List<NotificationSubscriptionInfo> GetSubscriptions(string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            return ForTargets(QuerySubscriptions(notificationName, entityTypeName, entityId).ToList(), targetNotifiers);
        }

        public virtual Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            return Task.FromResult(GetSubscriptions(notificationName, entityTypeName, entityId, targetNotifiers));
        }

        public virtual List<NotificationSubscriptionInfo> GetSubscriptions(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            // a List, not the array: C# 14 binds array.Contains to MemoryExtensions, which EF6 can't translate
            var tenantIdList = tenantIds.ToList();
            var subscriptions = QuerySubscriptions(notificationName, entityTypeName, entityId).Where(s => tenantIdList.Contains(s.TenantId)).ToList();
            return ForTargets(subscriptions, targetNotifiers);
        }

        public virtual Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            return Task.FromResult(GetSubscriptions(tenantIds, notificationName, entityTypeName, entityId, targetNotifiers));
        }

        public virtual List<NotificationSubscriptionInfo> GetSubscriptions(UserIdentifier user)
        {
            return _subscriptionRepository.GetAllList(s => s.TenantId == user.TenantId && s.UserId == user.UserId);
        }

        public virtual Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(UserIdentifier user)
        {
            return Task.FromResult(GetSubscriptions(user));
        }

        public virtual bool IsSubscribed(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            var subscriptions = QuerySubscriptions(notificationName, entityTypeName, entityId)
                .Where(s => s.TenantId == user.TenantId && s.UserId == user.UserId).ToList();
            return ForTargets(subscriptions, targetNotifiers).Any();
        }

        public virtual Task<bool> IsSubscribedAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
        {
            return Task.FromResult(IsSubscribed(user, notificationName, entityTypeName, entityId, targetNotifiers));
        }

        public virtual void UpdateUserNotificationState(int? tenantId, Guid userNotificationId, UserNotificationState state)
        {
            var userNotification = _userNotificationRepository.FirstOrDefault(n => n.Id == userNotificationId && n.TenantId == tenantId);
            if (userNotification != null)
            {
                userNotification.State = state;
                _userNotificationRepository.Update(userNotification);
            }
        }

        public virtual Task UpdateUserNotificationStateAsync(int? tenantId, Guid userNotificationId, UserNotificationState state)
        {
            UpdateUserNotificationState(tenantId, userNotificationId, state);
            return Task.CompletedTask;
        }

        public virtual void UpdateAllUserNotificationStates(UserIdentifier user, UserNotificationState state)
        {
            foreach (var userNotification in _userNotificationRepository.GetAllList(
                n => n.TenantId == user.TenantId && n.UserId == user.UserId && n.State != state))
            {
                userNotification.State = state;
                _userNotificationRepository.Update(userNotification);
            }
        }

        public virtual Task UpdateAllUserNotificationStatesAsync(UserIdentifier user, UserNotificationState state)
        {
            UpdateAllUserNotificationStates(user, state);
            return Task.CompletedTask;
        }

        public virtual void DeleteUserNotification(int? tenantId, Guid userNotificationId)
        {
            _userNotificationRepository.Delete(n => n.Id == userNotificationId && n.TenantId == tenantId);
        }

        public virtual Task DeleteUserNotificationAsync(int? tenantId, Guid userNotificationId)
        {
            DeleteUserNotification(tenantId, userNotificationId);
            return Task.CompletedTask;
        }

        public virtual void DeleteAllUserNotifications(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            _userNotificationRepository.Delete(UserNotificationsOf(user, state, startDate, endDate));
        }

        public virtual Task DeleteAllUserNotificationsAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            DeleteAllUserNotifications(user, state, startDate, endDate);
            return Task.CompletedTask;
        }

        public virtual List<UserNotificationInfoWithNotificationInfo> GetUserNotificationsWithNotifications(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate)
        {
            var query = from userNotification in _userNotificationRepository.GetAll().Where(UserNotificationsOf(user, state, startDate, endDate))
                        join tenantNotification in _tenantNotificationRepository.GetAll() on userNotification.TenantNotificationId equals tenantNotification.Id
                        orderby userNotification.CreationTime descending
                        select new { userNotification, tenantNotification };
            return query.Skip(skipCount).Take(maxResultCount).ToList()
                .Select(a => new UserNotificationInfoWithNotificationInfo(a.userNotification, a.tenantNotification)).ToList();
        }

        public virtual Task<List<UserNotificationInfoWithNotificationInfo>> GetUserNotificationsWithNotificationsAsync(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate)
        {
            return Task.FromResult(GetUserNotificationsWithNotifications(user, state, skipCount, maxResultCount, startDate, endDate));
        }

        public virtual int GetUserNotificationCount(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            return _userNotificationRepository.Count(UserNotificationsOf(user, state, startDate, endDate));
        }

        public virtual Task<int> GetUserNotificationCountAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            return Task.FromResult(GetUserNotificationCount(user, state, startDate, endDate));
        }

        public virtual UserNotificationInfoWithNotificationInfo GetUserNotificationWithNotificationOrNull(int? tenantId, Guid userNotificationId)
        {
            var found = (from userNotification in _userNotificationRepository.GetAll()
                         join tenantNotification in _tenantNotificationRepository.GetAll() on userNotification.TenantNotificationId equals tenantNotification.Id
                         where userNotification.Id == userNotificationId && userNotification.TenantId == tenantId
                         select new { userNotification, tenantNotification }).FirstOrDefault();
            return found == null ? null : new UserNotificationInfoWithNotificationInfo(found.userNotification, found.tenantNotification);
        }

        public virtual Task<UserNotificationInfoWithNotificationInfo> GetUserNotificationWithNotificationOrNullAsync(int? tenantId, Guid userNotificationId)
        {
            return Task.FromResult(GetUserNotificationWithNotificationOrNull(tenantId, userNotificationId));
        }

        public virtual void InsertTenantNotification(TenantNotificationInfo tenantNotificationInfo)
        {
            _tenantNotificationRepository.Insert(tenantNotificationInfo);
        }

        public virtual Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo)
        {
            InsertTenantNotification(tenantNotificationInfo);
            return Task.CompletedTask;
        }

        public virtual void DeleteNotification(NotificationInfo notification)
        {
            _notificationRepository.Delete(notification);
        }

        public virtual Task DeleteNotificationAsync(NotificationInfo notification)
        {
            DeleteNotification(notification);
            return Task.CompletedTask;
        }

        // Notifications the user published: still queued (NotificationInfo) and already distributed (TenantNotificationInfo).
        public virtual Task<List<GetNotificationsCreatedByUserOutput>> GetNotificationsPublishedByUserAsync(UserIdentifier user, string notificationName, DateTime? startDate, DateTime? endDate)
        {
            var queued = _notificationRepository.GetAll()
                .Where(n => n.CreatorUserId == user.UserId && n.NotificationName == notificationName
                    && (startDate == null || n.CreationTime >= startDate) && (endDate == null || n.CreationTime <= endDate))
                .Select(n => new GetNotificationsCreatedByUserOutput { NotificationName = n.NotificationName, Data = n.Data, DataTypeName = n.DataTypeName, Severity = n.Severity, IsPublished = false, CreationTime = n.CreationTime })
                .ToList();
            var published = _tenantNotificationRepository.GetAll()
                .Where(n => n.TenantId == user.TenantId && n.CreatorUserId == user.UserId && n.NotificationName == notificationName
                    && (startDate == null || n.CreationTime >= startDate) && (endDate == null || n.CreationTime <= endDate))
                .Select(n => new GetNotificationsCreatedByUserOutput { NotificationName = n.NotificationName, Data = n.Data, DataTypeName = n.DataTypeName, Severity = n.Severity, IsPublished = true, CreationTime = n.CreationTime })
                .ToList();
            return Task.FromResult(queued.Concat(published).OrderByDescending(n => n.CreationTime).ToList());
        }

        private IQueryable<NotificationSubscriptionInfo> QuerySubscriptions(string notificationName, string entityTypeName, string entityId)
        {
            return _subscriptionRepository.GetAll()
                .Where(s => s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId);
        }

        // A subscription that names notifiers gets only notifications sent through one of them.
        private static List<NotificationSubscriptionInfo> ForTargets(List<NotificationSubscriptionInfo> subscriptions, string targetNotifiers)
        {
            if (string.IsNullOrEmpty(targetNotifiers))
            {
                return subscriptions;
            }
            var targets = targetNotifiers.Split(NotificationInfo.NotificationTargetSeparator);
            return subscriptions.Where(s => string.IsNullOrEmpty(s.TargetNotifiers)
                || s.TargetNotifiers.Split(NotificationInfo.NotificationTargetSeparator).Intersect(targets).Any()).ToList();
        }

        private static Expression<Func<UserNotificationInfo, bool>> UserNotificationsOf(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            var tenantId = user.TenantId;
            var userId = user.UserId;
            return n => n.TenantId == tenantId && n.UserId == userId && (state == null || n.State == state)
                && (startDate == null || n.CreationTime >= startDate) && (endDate == null || n.CreationTime <= endDate);
        }
    }
}
