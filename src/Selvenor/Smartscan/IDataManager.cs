/*
 * Declares the local data access contract: select-list lookups, paged item and inspection
 * searches, entity inserts and updates, a per-user item queue, awaiting-sync listings and user
 * lookups. Only DatabaseExistsAsync and ProvisionDbAsync are asynchronous. Lookups return
 * SelectOption pairs, while searches return summary DTOs scoped by division and customer.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;
using Microsoft.Synchronization;
using Microsoft.Synchronization.ClientServices.SQLite;
using Microsoft.Synchronization.ClientServices;
using System.Net.Http;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.ViewModels;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Selvenor.Smartscan
{
    public interface IDataManager
    {
        Task<bool> DatabaseExistsAsync();

        /// <summary>
        /// Select-list values are int for divisions, customers, statuses, countries and folders,
        /// and Guid for locations, assignees, groups, descriptions and manufacturers.
        /// </summary>
        IList<SelectOption<int>> GetDivisionsList();

        IList<SelectOption<int>> GetCustomersList();

        IList<SelectOption<Guid>> GetLocationsList(int customerId);

        IList<SelectOption<Guid>> GetAssigneesList(int customerId);

        /// <summary>
        /// Sub-locations are looked up by parent location as well as by customer.
        /// </summary>
        IList<SelectOption<Guid>> GetSubLocationsList(Guid locationId, int customerId);

        IList<InspectionType> GetExamTypes();

        IList<Periodicity> GetPeriodicities();

        /// <summary>
        /// The serial-number and scan-id finders come in exact and pattern forms, and their
        /// pageOffset and pageSize default to 0.
        /// </summary>
        IList<ItemSummaryDto> FindItemsBySerialNo(int divisionId, int customerId, string serialNo, int pageOffset = 0, int pageSize = 0);

        IList<ItemSummaryDto> FindItemsBySerialNoPattern(int divisionId, int customerId, string serialNoPattern, int pageOffset = 0, int pageSize = 0);

        IList<ItemSummaryDto> FindItemsByScanId(int divisionId, int customerId, string scanId, int pageOffset = 0, int pageSize = 0);

        IList<ItemSummaryDto> FindItemsByScanIdPattern(int divisionId, int customerId, string scanIdPattern, int pageOffset = 0, int pageSize = 0);

        IList<SelectOption<Guid>> GetSubGroupsList(Guid groupId);

        IList<SelectOption<Guid>> GetDescriptionsList(Guid subGroupId);

        IList<SelectOption<Guid>> GetGroupsList();

        /// <summary>
        /// These finders take paging arguments with no defaults, and divisionId and customerId come
        /// first in each of them.
        /// </summary>
        IList<ItemSummaryDto> FindItemsByLocationId(int divisionId, int customerId, Guid locationId, int pageOffset, int pageSize);

        IList<ItemSummaryDto> FindItemsByGroupIdAndLocationId(int divisionId, int customerId, Guid groupId, Guid locationId, int pageOffset, int pageSize);

        IList<ItemSummaryDto> FindItems(int divisionId, int customerId, int pageOffset, int pageSize);

        IList<ItemSummaryDto> FindItemsByGroupId(int divisionId, int customerId, Guid groupId, int pageOffset, int pageSize);

        IList<SelectOption<Guid>> GetManufacturersList();

        IList<ExtFieldDto> GetExtFields();

        IList<GroupExtFieldDto> GetGroupExtFields(Guid groupId);

        /// <summary>
        /// The folder list is filtered by a FolderTargetEnum value.
        /// </summary>
        IList<SelectOption<int>> GetFoldersList(FolderTargetEnum folderTarget);

        /// <summary>
        /// Inserts and updates take model entities, while most reads return DTOs or SelectOption
        /// lists.
        /// </summary>
        void InsertItem(Item item);

        Company GetTenant(int tenantId);

        /// <summary>
        /// Queue entries are keyed by item and user, and customerId narrows listing, queueing and
        /// the summary.
        /// </summary>
        IList<ItemSummaryDto> GetQueuedItems(int userId, int customerId, int pageOffset, int pageSize);

        void QueueItem(Guid itemId, int userId, int customerId);

        bool InQueue(Guid itemId, int userId);

        /// <summary>
        /// customerId is optional here and defaults to null.
        /// </summary>
        void ClearQueue(int userId, int? customerId = null);

        void DequeueItem(Guid itemId, int userId);

        /// <summary>
        /// The summary pairs an int with a sequence of strings and takes a length argument
        /// alongside user and customer.
        /// </summary>
        KeyValuePair<int, IEnumerable<string>> GetQueueSummary(int userId, int customerId, int length);

        /// <summary>
        /// autoApprove defaults to false.
        /// </summary>
        void InsertExam(CurrentInspection exam, bool autoApprove = false);

        /// <summary>
        /// Extra detail is opt-in: includeExtFields here and includeQuestions below both default to
        /// false.
        /// </summary>
        ItemDto GetItem(Guid id, bool includeExtFields = false);

        InspectionDto GetCertByItemId(Guid itemId, bool includeQuestions = false);

        Assignee GetAssignee(Guid id);

        Status GetStatus(int id);

        Group GetGroup(Guid id);

        Location GetLocation(Guid id);

        InspectionType GetInspectionType(int id);

        Periodicity GetPeriodicity(int id);

        IList<ExamQuestionDto> GetExamQuestions(int examTypeId, Guid groupId);

        IList<SelectOption<int>> GetStatusesList();

        void InsertAssignee(Assignee assignee);

        IList<SelectOption<Guid>> GetAssigneesByName(int customerId, string name);

        IList<SelectOption<int>> GetCountriesList();

        void InsertLocation(Location location);

        /// <summary>
        /// The by-name lookups for locations and groups also accept an optional parent id.
        /// </summary>
        IList<SelectOption<Guid>> GetLocationsByName(int customerId, string name, Guid? parentId = null);

        void InsertGroup(Group group);

        IList<SelectOption<Guid>> GetGroupsByName(string name, Guid? parentId = null);

        void InsertManufacturer(Manufacturer manufacturer);

        IList<SelectOption<Guid>> GetManufacturersByName(string name);

        IList<ItemSummaryDto> GetAwaitingSyncItems(int divisionId
                                                   , int customerId
                                                   , DateTime lastSyncDate
                                                   , int pageOffset
                                                   , int pageSize);

        /// <summary>
        /// The second GetAwaitingSyncExams overload adds division and customer filters to this one,
        /// and both take the last sync date plus paging.
        /// </summary>
        IList<InspectionSummaryDto> GetAwaitingSyncExams(DateTime lastSyncDate
                                                    , int pageOffset
                                                    , int pageSize);

        IList<InspectionSummaryDto> GetAwaitingSyncExams(int divisionId
                                                    , int customerId
                                                    , DateTime lastSyncDate
                                                    , int pageOffset
                                                    , int pageSize);

        /// <summary>
        /// This has the same signature as ISyncService.ProvisionDbAsync.
        /// </summary>
        Task ProvisionDbAsync();

        /// <summary>
        /// The due-date queries return IEnumerable rather than IList; the overdue and soon-due
        /// queries also take a day count.
        /// </summary>
        IEnumerable<InspectionSummaryDto> GetExamsOverdue(int divisionId, int customerId, int overdueDays, int pageOffset, int pageSize);

        IEnumerable<InspectionSummaryDto> GetExamsTodaydue(int divisionId, int customerId, int pageOffset, int pageSize);

        IEnumerable<InspectionSummaryDto> GetExamsSoondue(int divisionId, int customerId, int soondueDays, int pageOffset, int pageSize);

        /// <summary>
        /// Item reads come in show and edit forms, and ext-field answers are read for one item and
        /// group.
        /// </summary>
        ItemShowDto GetItemDetails(Guid id);

        ItemEditDto GetItemForEdit(Guid id);

        IList<GroupExtFieldDto> GetItemGroupExtFieldsWithAnswers(Guid itemId, Guid groupId);

        void UpdateItem(Item item);

        void SetLastLoginOn(int userId);

        /// <summary>
        /// This overload filters on the active flag; the one below does not.
        /// </summary>
        User GetUserByUsername(string username, bool active);

        User GetUserByUsername(string username);

        /// <summary>
        /// Checks whether a serial number is available within one customer.
        /// </summary>
        bool SerialNoAvailable(int customerId, string serialNo);
    }
}
