/*
 * Lists the approval-control actions. JSON carries each action by name, and each member has an
 * explicit fixed number.
 */
using System.Text.Json.Serialization;

namespace CertAdmin.Application.Features.ProductApprovals.ApprovalControl;

      [JsonConverter(typeof(JsonStringEnumConverter))]
      public enum ApprovalControlAction
      {
          AssignHeadOfResearch = 0,
          UseDirectAssignees = 1,
          ResetAutomatic = 2,
          Exclude = 3
      }
