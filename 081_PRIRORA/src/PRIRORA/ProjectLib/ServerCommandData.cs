/*
 * Snapshot of a server command's progress: state, phase, status, percent, messages, target clients
 * and results. It has value equality so that updates can be compared. The copy constructor copies
 * the scalar fields but shares the Result and TargetClientDetails lists with its source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ProjectLib {
    public class ServerCommandData {
        public ServerCommandData() {
            // Both lists start empty, so TargetClientIpAddresses and the Result.Count check in
            // FieldsEqual never see null on a new instance.
            Result = new List<WorkElementData>();
            TargetClientDetails = new List<ProxyClientDetails>();
        }

        public ServerCommandData(ServerCommandData other) {
            Id = other.Id;
            CommandDescription = other.CommandDescription;
            LastMessage = other.LastMessage;
            ErrorMessage = other.ErrorMessage;
            State = other.State;
            ExecPhase = other.ExecPhase;
            ExecStatus = other.ExecStatus;
            CmdType = other.CmdType;
            CompletionPercent = other.CompletionPercent;
            // These are reference copies: adding to Result or TargetClientDetails through either
            // instance changes both.
            Result = other.Result;
            TargetClientDetails = other.TargetClientDetails;
            NeedsModalDialog = other.NeedsModalDialog;
            NeedsStatusBarIndicator = other.NeedsStatusBarIndicator;
            FilePath = other.FilePath;
        }

        public int Id { get; set; }
        public string CommandDescription { get; set; }
        public string LastMessage { get; set; }
        public string ErrorMessage { get; set; }
        public CommandState State { get; set; }
        public WorkPhase ExecPhase { get; set; }
        public WorkStatus ExecStatus { get; set; }
        public NetworkTypes.Project.Commands.CommandType CmdType { get; set; }
        public int CompletionPercent { get; set; }
        public List<WorkElementData> Result { get; private set; }
        public List<ProxyClientDetails> TargetClientDetails { get; set; }
        public bool NeedsModalDialog { get; set; }
        public bool NeedsStatusBarIndicator { get; set; }
        public string FilePath { get; set; }

        public List<string> TargetClientIpAddresses() {
            // Duplicate addresses collapse, so two clients with the same IpAddress yield one
            // entry, in first-seen order.
            return TargetClientDetails.Select(pcd => pcd.IpAddress).Distinct().ToList();
        }

        public override string ToString() {
            return string.Format(
                "Id={0} Type={1} Desc={2} State={3} ExecPhase={4} ExecStatus={5} {6}% msg='{7}'",
                Id, CmdType, CommandDescription, State, ExecPhase, ExecStatus, CompletionPercent, LastMessage);
        }

        /// <summary>
        /// Result is compared by count only, and TargetClientDetails, NeedsModalDialog and
        /// NeedsStatusBarIndicator are not compared at all, so two updates that differ only in
        /// those are equal.
        /// </summary>
        private bool FieldsEqual(ServerCommandData other) {
            return Id == other.Id && string.Equals(CommandDescription, other.CommandDescription) &&
                string.Equals(LastMessage, other.LastMessage) && string.Equals(ErrorMessage, other.ErrorMessage) &&
                State == other.State && ExecPhase == other.ExecPhase && ExecStatus == other.ExecStatus &&
                CmdType == other.CmdType && CompletionPercent == other.CompletionPercent &&
                Result.Count == other.Result.Count && string.Equals(FilePath, other.FilePath);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a subclass never equals a base
            // instance even when every field matches.
            if (obj.GetType() != GetType()) return false;
            return FieldsEqual((ServerCommandData)obj);
        }

        /// <summary>
        /// Hashes the fields FieldsEqual compares except the Result count, so equal objects hash
        /// alike; unchecked lets each multiply by 397 wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hashCode = Id;
                hashCode = (hashCode * 397) ^ (CommandDescription != null ? CommandDescription.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (LastMessage != null ? LastMessage.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ErrorMessage != null ? ErrorMessage.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)State;
                hashCode = (hashCode * 397) ^ (int)ExecPhase;
                hashCode = (hashCode * 397) ^ (int)ExecStatus;
                hashCode = (hashCode * 397) ^ (int)CmdType;
                hashCode = (hashCode * 397) ^ CompletionPercent;
                hashCode = (hashCode * 397) ^ (FilePath != null ? FilePath.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
