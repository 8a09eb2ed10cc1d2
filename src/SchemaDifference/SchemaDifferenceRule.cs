/*
 * A sync rule that vetoes deletes, adds and child adds of particular IIS schema elements;
 * IsEnabled returns false. Deletes check the source item, while adds and child adds check the
 * destination item. The check looks up the item's name in a lazily built, case-insensitive table.
 * If the name is found, it builds the slash-joined path from the topmost ancestor down and refuses
 * the operation when that path ends with one of the element's listed paths.
 */
namespace SchemaDifference
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Deployment.Resources;
  using fy;
  using kc;
  using SyncEngine;
  using TargetAttributes;
  using SchemaDefinition = Microsoft.Web.Deployment.IISSchemaDifferenceRuleHandler.SchemaDefinition;

  [EnumTarget]
  internal class SchemaDifferenceRule : SyncRule
  {
    /// <summary>
    /// Static, and filled on first access through SchemaDefinitions; it holds two entries,
    /// customAuthorization and customFields, each with one path suffix.
    /// </summary>
    private static IDictionary<string, SchemaDefinition> schemaDefinitions;

    public override bool IsEnabled
    {
      get { return false; }
    }

    public override void Delete(SyncContext syncContext, SyncItem sourceObject, SyncItem destinationObject, ref bool proceed)
    {
      proceed = this.IsPathAllowed(sourceObject);
    }

    public override void Add(SyncContext syncContext, SyncItem sourceObject, ref SyncItem destinationObject, ref bool proceed)
    {
      proceed = this.IsPathAllowed(destinationObject);
    }

    public override void AddChild(SyncContext syncContext, SyncItem sourceObject, ref SyncItem destinationObject, ref bool proceed)
    {
      proceed = this.IsPathAllowed(destinationObject);
    }

    /// <summary>
    /// Items whose names are not in the table are always allowed, and so are listed names whose
    /// path matches none of their suffixes. Example: an item customFields under logFile under site
    /// gives "site/logFile/customFields". That ends with "logFile/customFields" (compared ignoring
    /// case), so the result is false.
    /// </summary>
    internal bool IsPathAllowed(SyncItem item)
    {
      SchemaDefinition definition;
      if (SchemaDefinitions.TryGetValue(item.Name, out definition))
      {
        string elementPath = BuildElementPath(item);
        foreach (string path in definition.Paths)
        {
          if (elementPath.EndsWith(path, StringComparison.OrdinalIgnoreCase))
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Walks up through Parent, prepending each name plus "/", then trims the final slash. An item
    /// with no parent gives just its own name, and a null item gives an empty string.
    /// </summary>
    internal static string BuildElementPath(SyncItem item)
    {
      StringBuilder builder = new StringBuilder();
      for (SyncItem current = item; current != null; current = current.Parent)
      {
        builder.Insert(0, current.Name + "/");
      }

      if (builder.Length > 0)
      {
        builder.Length = builder.Length - 1;
      }

      return builder.ToString();
    }

    public override string ProviderName
    {
      get { return StringResources.IISSchemaDifferenceRuleHandlerName; }
    }

    public override string DisplayName
    {
      get { return StringResources.IISSchemaDifferenceRuleHandlerFriendlyName; }
    }

    public override string Description2
    {
      get { return StringResources.IISSchemaDifferenceRuleHandlerDescription; }
    }

    private static IDictionary<string, SchemaDefinition> SchemaDefinitions
    {
      get
      {
        if (schemaDefinitions == null)
        {
          schemaDefinitions = new Dictionary<string, SchemaDefinition>(StringComparer.OrdinalIgnoreCase);

          SchemaDefinition customAuthorization = new SchemaDefinition("customAuthorization");
          customAuthorization.Paths.Add("ftpServer/security/customAuthorization");

          SchemaDefinition customFields = new SchemaDefinition("customFields");
          customFields.Paths.Add("logFile/customFields");

          schemaDefinitions.Add(customAuthorization.ElementName, customAuthorization);
          schemaDefinitions.Add(customFields.ElementName, customFields);
        }

        return schemaDefinitions;
      }
    }
  }
}
