/*
 * A settings holder with no behavior: tenant and branch identifiers, folder paths for copying,
 * moving and errors, addresses, credentials, a token path, an Interval and the WhitlistPCC list.
 * It is declared without an access modifier, so it is internal to this assembly. Unset string and
 * list properties stay null and int properties stay 0.
 */
using System.Collections.Generic;

namespace SabreTourMonitoring.Model
{
    class ConfigFileWatcher
    {
        public string CompanyName { get; set; }
        public string CompanyBranch { get; set; }
        public int TenentId { get; set; }
        public string TenentCode { get; set; }
        public int BranchId { get; set; }
        public string SupplierCode { get; set; }
        public string IATANumber { get; set; }
        public string FolderToCopy { get; set; }
        public string FolderToMove { get; set; }
        public string FolderToError { get; set; }
        public string IP { get; set; }
        public string ConnectionPath { get; set; }
        public string ConnectionPathIUR { get; set; }
        public string IPForAPI { get; set; }
        public string IPForIUR { get; set; }
        public int TenentApiConfig { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string TokenPath { get; set; }
        public string FolderToCopyForSabre { get; set; }
        public string FolderToMoveForSabre { get; set; }
        public int Interval { get; set; }

        public List<string> WhitlistPCC { get; set; }
    }
}
