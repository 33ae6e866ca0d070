/*
 * Decides whether a domain account holds both directory replication extended rights on the root of
 * the computer's Active Directory domain. The public method strips the domain prefix and hands the
 * bare account name to a wrapper that turns any exception into an error message. That wrapper
 * calls the method that does the LDAP work: find the user by sAMAccountName for its distinguished
 * name and SID, read its transitive group SIDs from the user object, then load the domain root's
 * DACL. Each right is checked against that SID set, and true comes back only when both are granted
 * and neither is denied.
 */
using Common.ActiveDirectory;
using Common.String;
using DotNetExt.Exception;
using Logging.Api;
using Logging.Shared;
using Logging.OP;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace InstallerHelper.OP
{
  //---------------------------------------------------------------------------
  internal class ActiveDirectoryDomainUserWithReplicationRights
  {
    // RSA enterprise supports cloning.
    // https://gallery.technet.microsoft.com/Determine-Domain-User-660addff/view/Reviews

    // ADUC supports cloning. It uses the following GUIDs to create the new user.
    // http://social.technet.microsoft.com/Forums/windowsserver/en-US/a843c0e1-761e-4e08-9826-7fb57e025181/unicodepwd-and-microsoftcloudextensionsanchor-needed-to-clone-user-account
    // pwdLastSet, pwdProperties, accountExpires, lastLogonTimestamp,
    // userAccountControl, userParameters, msDs-User-Account-Control-Computed,
    // badPwdCount, codePage, cn, countryCode, displayName, distinguishedName,
    // logonCount, memberOf, name, objectGUID, objectSid, primaryGroupID,
    // sAMAccountName, sAMAccountType, userPrincipalName

    // https://stackoverflow.com/questions/22019219/difference-between-unicodepwd-vs-passwordhistory
    // nTSecurityDescriptor.
    // Some AD admins chose not to add the PET user to any specific group.
    // However, the PET user has got explicit permissions to get groups what the PET user belongs to.

    // PET Service is running as LocalSystem.
    // PET Configurator is running as EndUser.
    // Replication permission check:
    // - PET Service is running as service
    // - discover computer's AD domain
    // - discover permission of the service to read AD
    // https://stackoverflow.com/questions/15584908/is-the-system-account-a-domain-account-in-active-directory/66237248#66237248
    // is a computer a member of a AD domain: https://stackoverflow.com/questions/16996518/determine-if-windows-machine-is-part-of-a-domain
    // discover permission of a service to read AD:
    // https://stackoverflow.com/questions/66202188/how-to-check-if-a-service-running-as-nt-authoritysystem-has-replication-domain
    // https://stackoverflow.com/questions/66256169/calculating-closure-of-sids-for-a-security-principal-in-c-sharp
    // https://docs.microsoft.com/en-us/troubleshoot/windows-server/identity/useraccountcontrol-manipulate-account-properties
    // https://stackoverflow.com/questions/42631849/how-to-discover-replicating-directory-changes-rights/66257110#66257110
    // extended rights: https://ldapwiki.com/wiki/Get-CommonExtendedRight
    // Your infrastructure administrator needs to provide two extended right to the PET login account.
    public BoolAndErrorMessage DoesUserHaveFullReplicationRights(string userNameWithDomain)
    {
      // If splitting the name throws, this fresh object is returned as it is and the exception is
      // only logged.
      BoolAndErrorMessage actionBoolAndErrorMessage = new BoolAndErrorMessage();

      try
      {
        ExtractorFromString extractorFromString = new ExtractorFromString();

        // Convert Domain\User into User.
        Tuple<string, string> firstAndRest = extractorFromString.SplitFirst_RestStartsAfterSeparator(userNameWithDomain, @"\");
        string samAccountName_UserNameWithoutDomain = firstAndRest.Item2;

        actionBoolAndErrorMessage = DoesUserHaveFullReplicationRights_NoThrow(samAccountName_UserNameWithoutDomain);
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }

      return actionBoolAndErrorMessage;
    }
    //-------------------------------------------------------------------------
    private BoolAndErrorMessage DoesUserHaveFullReplicationRights_NoThrow(string samAccountName)
    {
      BoolAndErrorMessage actionBoolAndErrorMessage = new BoolAndErrorMessage();

      try
      {
        actionBoolAndErrorMessage.Bool = DoesUserHaveFullReplicationRights_Throw(samAccountName);
      }
      catch (Exception ex)
      {
        // Bool is not set on this path, so callers get the joined inner exception messages in
        // place of a result.
        actionBoolAndErrorMessage.ErrorMessage = new Exception_InnerExceptionsMessageGetter().
          GetInnerExceptionsMessagesAsString(ex, true);
        Logger.Error("[AcknowledgedException] The method converts exceptions to bool.", ex);
      }

      Logger.Debug("<< samAccountName '" + samAccountName + "' result " + ToStringConverter.ToStringForLogging(actionBoolAndErrorMessage));

      return actionBoolAndErrorMessage;
    }
    //-------------------------------------------------------------------------
    // Replication access rights https://ldapwiki.com/wiki/Wiki.jsp?page=Get-CommonExtendedRight
    private bool DoesUserHaveFullReplicationRights_Throw(string samAccountName_UserNameWithoutDomain)
    {
      // The same domain name is the search root for the user and the object whose DACL is checked,
      // so an account outside the computer's domain is not found.
      string computerDomainName = new ComputerDomainNameGetter().GetComputerDomainName();

      Logger.Debug(">> AD domain '" + computerDomainName + "' user name '" + samAccountName_UserNameWithoutDomain + "'");

      // Replication-Get-Changes-All
      Guid replicatingChangesAllGuid = new Guid("1131f6ad-9c07-11d1-f79f-00c04fc2dcd2");
      // Replication-Get-Changes
      Guid replicatingChangesGuid = new Guid("1131f6aa-9c07-11d1-f79f-00c04fc2dcd2");

      using DirectoryEntry directoryEntry = new DirectoryEntry("LDAP://" + computerDomainName);
      using DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry,
        "(&(objectCategory=user)(samAccountName=" + EscapeLdapFilterValue(samAccountName_UserNameWithoutDomain) + "))",
        new[] { "distinguishedName", "objectSid" });
      // FindOne returns null rather than throwing when no account matches; that case is turned
      // into an exception so the wrapper reports it as an error message.
      SearchResult searchResult = directorySearcher.FindOne();
      if (searchResult == null)
      {
        throw new KeyNotFoundException("Cannot find directory entry for user '" + samAccountName_UserNameWithoutDomain + "'.");
      }

      Logger.Debug("Reading properties for user.");

      // The SID of the user and the SIDs of all groups of the user, including nested groups.
      List<string> userSidAndGroups = new List<string>();
      if (searchResult.Properties["distinguishedName"] == null || searchResult.Properties["distinguishedName"].Count == 0)
      {
        throw new InvalidDataException("Cannot read the DN attribute for user '" + samAccountName_UserNameWithoutDomain + "'.");
      }
      string userDistinguishedName = searchResult.Properties["distinguishedName"][0] as string;
      if (searchResult.Properties["objectSid"] == null || searchResult.Properties["objectSid"].Count == 0)
      {
        throw new InvalidDataException("Cannot read the SID attribute for user '" + samAccountName_UserNameWithoutDomain + "'.");
      }
      // objectSid arrives as a byte array; the SID's string form, e.g. "S-1-5-21-...", is what all
      // later comparisons use.
      SecurityIdentifier userSecurityIdentifier = new SecurityIdentifier(searchResult.Properties["objectSid"][0] as byte[], 0);
      userSidAndGroups.Add(userSecurityIdentifier.ToString());

      Logger.Debug("Reading extra properties for user.");

      // Groups of the user, including nested groups.
      using DirectoryEntry userEntry = new DirectoryEntry("LDAP://" + userDistinguishedName);
      using DirectorySearcher groupsSearcher = new DirectorySearcher(userEntry,
        "(objectClass=*)",
        new[] { "tokenGroupsNoGCAcceptable" },
        SearchScope.Base);
      // tokenGroupsNoGCAcceptable is a computed attribute returned only by a base-scope search on
      // the object itself, hence this second search rooted at the user's DN.
      searchResult = groupsSearcher.FindOne();
      if (searchResult == null)
      {
        throw new KeyNotFoundException("Cannot find entry related to groups for user '" + samAccountName_UserNameWithoutDomain + "'.");
      }

      Logger.Debug("Processing properties for user.");

      var groupBytes = searchResult.Properties["tokenGroupsNoGCAcceptable"];
      if (groupBytes == null || groupBytes.Count == 0)
      {
        throw new InvalidDataException("Cannot read the group related attribute for user '" + samAccountName_UserNameWithoutDomain + "'.");
      }
      // Each value is one binary SID; together with the user's own SID, this list holds every
      // identity that a deny or allow rule may name.
      userSidAndGroups.AddRange(groupBytes
        .OfType<object>()
        .Select(g => new SecurityIdentifier(g as byte[], 0).ToString()));

      using DirectoryEntry domainEntry = new DirectoryEntry("LDAP://" + computerDomainName)
      { Options = { SecurityMasks = SecurityMasks.Dacl } };
      // SecurityMasks.Dacl asks only for the DACL, so ObjectSecurity can be read without the
      // rights needed for owner, group or SACL; RefreshCache loads it now, so a missing or
      // unreadable object fails here.
      domainEntry.RefreshCache();
      ActiveDirectorySecurity domainSecurityObject = domainEntry.ObjectSecurity;
      if (domainSecurityObject == null)
      {
        throw new InvalidDataException("Cannot find directory security object for '" + computerDomainName + "'.");
      }

      Logger.Debug("Deriving result.");

      // Replication-Get-Changes is tested first, and a false result ends the check without
      // evaluating the second right.
      if (DoesPrincipalHaveExtendedRight(domainSecurityObject, userSidAndGroups, replicatingChangesGuid) == false)
      {
        return false;
      }

      return DoesPrincipalHaveExtendedRight(domainSecurityObject, userSidAndGroups, replicatingChangesAllGuid);
    }
    //-------------------------------------------------------------------------
    private bool DoesPrincipalHaveExtendedRight(ActiveDirectorySecurity domainSecurityObject, List<string> userSidAndGroups, Guid extendedRightGuid)
    {
      // Rules come back with NTAccount identities, and only those whose ObjectType equals the
      // given right are kept; ToList runs this once for both queries below.
      var accessRulesForRight = domainSecurityObject.GetAccessRules(includeExplicit: true, includeInherited: true, typeof(NTAccount)).
        OfType<ActiveDirectoryAccessRule>().
        Where(a => a.ObjectType == extendedRightGuid).ToList();
      // Names are translated back to SID strings to match the form of userSidAndGroups; these
      // queries are lazy, so a translation error surfaces during the Any calls and reaches the
      // _NoThrow wrapper.
      var denyIdentities = accessRulesForRight.
        Where(a => a.AccessControlType == AccessControlType.Deny).
        Select(a => a.IdentityReference.Translate(typeof(SecurityIdentifier)).ToString());
      var grantIdentities = accessRulesForRight.
        Where(a => a.AccessControlType == AccessControlType.Allow).
        Select(a => a.IdentityReference.Translate(typeof(SecurityIdentifier)).ToString());

      // Deny wins: if one group is granted the right but any SID in the set is denied it, the
      // result is false, and with no matching allow rule it is false as well.
      return denyIdentities.Any(r => userSidAndGroups.Contains(r)) == false
             && grantIdentities.Any(r => userSidAndGroups.Contains(r));
    }
    //-------------------------------------------------------------------------
    private static string EscapeLdapFilterValue(string value)
    {
      // Null or empty passes through unchanged, which leaves the filter with an empty
      // sAMAccountName value.
      if (String.IsNullOrEmpty(value))
      {
        return value;
      }

      StringBuilder escaped = new StringBuilder();
      // Each of the five filter metacharacters becomes a backslash and its two hex digits, e.g.
      // "a*(b)" becomes "a\2a\28b\29", so these characters in the name are matched literally
      // instead of changing the filter.
      foreach (char character in value)
      {
        switch (character)
        {
          case '\\': escaped.Append(@"\5c"); break;
          case '*': escaped.Append(@"\2a"); break;
          case '(': escaped.Append(@"\28"); break;
          case ')': escaped.Append(@"\29"); break;
          case '\0': escaped.Append(@"\00"); break;
          default: escaped.Append(character); break;
        }
      }

      return escaped.ToString();
    }
    //-------------------------------------------------------------------------
    private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    //-------------------------------------------------------------------------
  }
  //---------------------------------------------------------------------------
}
