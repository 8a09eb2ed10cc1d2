/*
 * Syncs one source item onto a destination item, walking both trees. SyncObject validates the pair
 * and registers this context on the destination. It then calls PreSync on every rule handler and
 * either deletes the destination tree or adds or updates the root and recurses through its
 * children. Finally it calls PostSync, counts parameter differences against the destination
 * package and reports pending empty content roots. Every add, update, delete and attribute
 * comparison passes through the handlers in Providers, in order; each handler may veto through a
 * ref flag or substitute the item handed to the next one. Results accumulate in the destination
 * context's summary, the locations map, the object index and the per-key state dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Web.Deployment;
using Microsoft.Web.Deployment.Tracing;

namespace SyncEngine
{
    public class SyncContext
    {
        private System.Nullable<int> _depthLimit;
        private ou.ProviderCollection _providers;
        private Deployment.Sync.SyncRuleSet _ruleSet;
        private System.Collections.Generic.Dictionary<string, object> _state;
        private fy.SyncItem _sourceObject;
        private fy.SyncItem _destinationObject;
        /// <summary>
        /// Written only by ApplyChange; once it holds an entry, HasChanges is true.
        /// </summary>
        private OffsetTables.IntLongMap _locations;
        private SerializedIndex.ObjectIndex _objectIndex;
        /// <summary>
        /// Holds a message for each directory destination found to be an empty content root;
        /// SyncObject reports the ones still pending after the children are synced.
        /// </summary>
        private PathTree.PathTreeNode _emptyContentRoots;

        /// <summary>
        /// Asks the rule set's Host callback and throws SyncCancelledException when it returns
        /// true. With no callback set, this never throws.
        /// </summary>
        internal void ThrowIfCancelled() {
            Callbacks.CancelCheck check = _ruleSet.Host;
            if (check != null && check.Invoke()) {
                throw new fh.SyncCancelledException();
            }
        }


        private System.Collections.Generic.List<App.Resolution.PathResolver> _extraRules = new System.Collections.Generic.List<App.Resolution.PathResolver>();
        /// <summary>
        /// Providers are not built here but on first use of the Providers property.
        /// </summary>
        internal SyncContext(Deployment.Sync.SyncRuleSet ruleSet, OffsetTables.IntLongMap locations, SerializedIndex.ObjectIndex objectIndex) {
            _ruleSet = ruleSet;
            _state = new System.Collections.Generic.Dictionary<string, object>();
            _locations = locations;
            _objectIndex = objectIndex;
            _emptyContentRoots = new PathTree.PathTreeNode();
        }

        /// <summary>
        /// Arguments are checked in this order: source, source name, destination, destination
        /// provider. A source that does not exist then fails before any delete-specific or
        /// add-specific check.
        /// </summary>
        internal SyncReporting.SyncResults SyncObject(fy.SyncItem destination, fy.SyncItem source) {
            if (source == null) {
                throw new System.ArgumentNullException("sourceObject");
            }
            if (source.Name == null) {
                throw new System.ArgumentException(Deployment.Resources.StringResources.NameMustNotBeNull, "sourceObject");
            }
            if (destination == null) {
                throw new System.ArgumentNullException("destinationObject");
            }
            if (destination.Provider == null) {
                throw new System.ArgumentException(Deployment.Resources.StringResources.ProviderMustNotBeNull, "destinationObject");
            }
            bool deleting = Options.DeleteDestination;
            if (!source.Exists) {
                throw new Microsoft.Web.Deployment.DeploymentException(source.Error, Deployment.Resources.StringResources.InvalidSource);
            }
            if (deleting) {
                if (destination.Provider != null) {
                    // An XmlConfigProvider destination gets DeleteMode set, and every destination
                    // gets IsDelete, before its Exists is checked below.
                    ks.XmlConfigProvider xmlProvider = destination.Provider as ks.XmlConfigProvider;
                    if (xmlProvider != null) {
                        xmlProvider.DeleteMode = true;
                    }
                }
                destination.IsDelete = true;
                if (!destination.Exists) {
                    Keys.KeyCode errorCode = Keys.KeyCode.DeleteObjectDoesNotExist;
                    // A destination error that is already a DeploymentErrorException is rethrown
                    // unchanged; any other becomes the inner error of one carrying
                    // DeleteObjectDoesNotExist.
                    if (destination.Error is Deployment2.DeploymentErrorException) {
                        throw destination.Error;
                    }
                    throw new Deployment2.DeploymentErrorException(errorCode, destination.Error, Deployment.Resources.StringResources.DeleteObjectDoesNotExist);
                }
                // A source named "auto" may delete a destination of any provider name, so the name
                // check is skipped for it. A virtual destination can't be deleted at all.
                if (!source.Name.Equals("auto", System.StringComparison.OrdinalIgnoreCase)) {
                    VerifyProvidersMatch(source.Name, destination.Name);
                }
                if (destination.IsVirtual) {
                    throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.DeleteNotSupported, new object[] {
                        AssemblyLoading2.AssemblyLoader.GetAssemblyIdentity(destination.Provider.GetType())
                    });
                }
            } else {
                // Outside delete mode "auto" is rejected as a source, and provider names must
                // match unless the destination is virtual.
                if (source.Name.Equals("auto", System.StringComparison.OrdinalIgnoreCase)) {
                    throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.ProviderOnlySupportedAsDestination, new object[] {
                        "auto"
                    });
                }
                if (!destination.IsVirtual) {
                    VerifyProvidersMatch(source.Name, destination.Name);
                }
            }
            _sourceObject = source;
            _destinationObject = destination;
            // The destination's objects reach the sync from their context (auto, for the paths
            // its parameters give).
            destination.Context.SetValue(typeof(SyncContext).FullName, this);
            // Every handler's PreSync runs before the destination provider's PreSync. PostSync
            // below runs only if nothing in between throws.
            foreach (WebDeployment.HandlerProvider provider in Providers) {
                provider.Handler.PreSync(this);
            }
            // SyncChildren calls PreSync again for every item it visits, including this root when
            // its children are synced.
            destination.Provider.PreSync(source, IsPreview);
            if (deleting) {
                DeleteTree(destination, source);
            } else {
                // An absent destination is added, and an existing one is updated only when its
                // attributes differ. The children are synced unless AddObject or UpdateObject
                // returned false.
                bool proceed = true;
                if (!destination.Exists) {
                    proceed = AddObject(destination, source);
                } else if (!AttributesMatch(destination, source, true)) {
                    proceed = UpdateObject(destination, source);
                }
                if (proceed) {
                    SyncChildren(destination, source);
                }
            }
            foreach (WebDeployment.HandlerProvider provider2 in Providers) {
                provider2.Handler.PostSync(this);
            }
            if (!deleting) {
                // Only a destination with a package is checked. A declared parameter counts as
                // changed when the package holds one that is not Equal to it, and as added when
                // the package lacks it. A package parameter that is not declared counts as
                // removed.
                if (destination.Package != null) {
                    qk.AccessControlList parameters = destination.Package.Definition;
                    foreach (Deployment.SyncParameters.SyncParameter current in _ruleSet.DeclaredParameters) {
                        Deployment.SyncParameters.SyncParameter existing;
                        if (parameters.TryGetParameter(current.Name, out existing)) {
                            if (!existing.Equals(current)) {
                                destination.Context.Trace(new abj.ActionParameterMessage(Sequences.SequenceKind.ParameterChanged, current.Name));
                                destination.Context.Summary.IncrementParameterChanges();
                            }
                        } else {
                            destination.Context.Trace(new abj.ActionParameterMessage(Sequences.SequenceKind.ParameterAdded, current.Name));
                            destination.Context.Summary.IncrementParameterChanges();
                        }
                    }
                    foreach (Deployment.SyncParameters.SyncParameter current2 in parameters) {
                        Deployment.SyncParameters.SyncParameter declared = null;
                        if (!_ruleSet.DeclaredParameters.TryGetParameter(current2.Name, out declared)) {
                            destination.Context.Trace(new abj.ActionParameterMessage(Sequences.SequenceKind.ParameterRemoved, current2.Name));
                            destination.Context.Summary.IncrementParameterChanges();
                        }
                    }
                    // This checks the summary's running total, not just the changes counted in
                    // this call. Any earlier parameter change therefore also triggers the rewrite,
                    // unless the sync is a preview.
                    if (destination.Context.Summary.ParameterChanges > 0 && !IsPreview) {
                        destination.Package.UpdateDeclaredParameters(_ruleSet.DeclaredParameters);
                    }
                }
                // In delete mode neither the parameters nor the empty content roots are handled.
                // Here, only messages still pending go to the object index through ReportChange.
                foreach (ze.ContentRootEmptyMessage current3 in _emptyContentRoots.GetEntries()) {
                    if (current3.IsPending) {
                        ReportChange(current3);
                    }
                }
            }
            return destination.Context.Summary;
        }
        /// <summary>
        /// HasChanges falls back to this when no location was recorded.
        /// </summary>
        private bool HasPendingContentRoots() {
            using (System.Collections.Generic.IEnumerator<ze.ContentRootEmptyMessage> enumerator = _emptyContentRoots.GetEntries().GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    if (enumerator.Current.IsPending) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The comparison ignores case. The "DorvoDex." prefix is removed, case-sensitively, only
        /// to shorten the names shown in the error.
        /// </summary>
        private static void VerifyProvidersMatch(string sourceName, string destinationName) {
            if (!string.Equals(sourceName, destinationName, System.StringComparison.OrdinalIgnoreCase)) {
                // For example, a source named with the prefix plus "a" against a destination named
                // "A" still fails, since the prefix is stripped only after the comparison; the
                // error then shows "a" and "A".
                if (sourceName.StartsWith("DorvoDex.", System.StringComparison.Ordinal)) {
                    sourceName = sourceName.Substring("DorvoDex.".Length);
                }
                if (destinationName.StartsWith("DorvoDex.", System.StringComparison.Ordinal)) {
                    destinationName = destinationName.Substring("DorvoDex.".Length);
                }
                throw new Microsoft.Web.Deployment.DeploymentException(Deployment.Resources.StringResources.IncompatibleDestination, new object[] {
                    sourceName,
                    destinationName
                });
            }
        }

        /// <summary>
        /// Returns at once when the source is missing, unless the destination is virtual. A
        /// destination with a path that does not exist yet is added first, and a failed add skips
        /// all children.
        /// </summary>
        private void SyncChildren(fy.SyncItem destination, fy.SyncItem source) {
            if (!source.Exists && !destination.IsVirtual) {
                return;
            }
            destination.Provider.PreSync(source, IsPreview);
            bool proceed = true;
            if (destination.Path != null && !destination.Exists) {
                proceed = AddObject(destination, source);
            }
            if (proceed) {
                // Three strategies follow. "dirPath" items merge two sorted sequences, items whose
                // providers on both sides support ordered children use a sequence diff, and all
                // others use pairwise matching.
                if (destination.Name == "dirPath") {
                    SyncDirectoryChildren(destination, source);
                    return;
                }
                if (destination.Provider.SupportsOrderedChildren && source.Provider.SupportsOrderedChildren) {
                    SyncOrderedChildren(destination, source);
                    return;
                }
                SyncUnorderedChildren(destination, source);
            }
        }

        /// <summary>
        /// The merge pairs items correctly only if both enumerators yield them in the key order
        /// that CompareObjectsByKey uses.
        /// </summary>
        private void SyncDirectoryChildren(fy.SyncItem destination, fy.SyncItem source) {
            // The empty-content-root message is recorded even when the source's children are
            // skipped.
            if (destination.IsEmptyContentRoot) {
                _emptyContentRoots.Insert(new ze.ContentRootEmptyMessage(source, destination));
            }
            if (source.SkipChildren) {
                return;
            }
            using (EnumeratorWrappers.ResultEnumerator destinationItems = EnumeratorWrappers.ResultEnumerator.CreateAlternateEnumerator(destination, this)) {
                using (EnumeratorWrappers.ResultEnumerator sourceItems = EnumeratorWrappers.ResultEnumerator.CreateEnumerator(source, this)) {
                    // Both enumerators are advanced once before the loop, so Current and IsValid
                    // refer to the first items.
                    destinationItems.MoveNext();
                    sourceItems.MoveNext();
                    while (sourceItems.IsValid && destinationItems.IsValid) {
                        fy.SyncItem destinationItem = destinationItems.Current;
                        fy.SyncItem sourceItem = sourceItems.Current;
                        // Names are ignored in this comparison. Same pairs the two items, After
                        // means the source item sorts first and is added, and Before or
                        // Incomparable deletes the destination item. Example: destination keys [a,
                        // c] and source keys [a, b] pair a, then c against b is After, so b is
                        // added. The source then runs out, and the tail loop deletes c.
                        switch (CompareObjectsByKey(destinationItem, sourceItem)) {
                            case Assemblies.AssemblyKind.Same:
                                using (sourceItem) {
                                    using (destinationItem) {
                                        // Same key but a different item name: the destination item
                                        // is replaced by deleting it and adding the source item.
                                        if (sourceItem.Name != destinationItem.Name) {
                                            DeleteObject(destinationItem, source);
                                            AddChildObject(destination, sourceItem, -1);
                                        } else {
                                            bool flag = true;
                                            if (!AttributesMatch(destinationItem, sourceItem, true)) {
                                                flag = UpdateObject(destinationItem, sourceItem);
                                            }
                                            if (flag) {
                                                SyncChildren(destinationItem, sourceItem);
                                            }
                                        }
                                    }
                                }
                                // Only the enumerators whose current item was handled advance;
                                // each handled item is disposed by its using block.
                                sourceItems.MoveNext();
                                destinationItems.MoveNext();
                                break;
                            case Assemblies.AssemblyKind.After:
                                using (sourceItem) {
                                    AddChildObject(destination, sourceItem, -1);
                                }
                                sourceItems.MoveNext();
                                break;
                            default:
                                using (destinationItem) {
                                    DeleteObject(destinationItem, source);
                                }
                                destinationItems.MoveNext();
                                break;
                        }
                    }
                    // Leftovers after one side runs out: remaining source items are added and
                    // remaining destination items deleted. The do-while is sound because IsValid
                    // was checked first.
                    if (sourceItems.IsValid) {
                        do {
                            using (fy.SyncItem remainingSource = sourceItems.Current) {
                                AddChildObject(destination, remainingSource, -1);
                            }
                        } while (sourceItems.MoveNext());
                    }
                    if (destinationItems.IsValid) {
                        do {
                            using (fy.SyncItem remainingDestination = destinationItems.Current) {
                                DeleteObject(remainingDestination, source);
                            }
                        } while (destinationItems.MoveNext());
                    }
                }
            }
        }

        /// <summary>
        /// Every Delete change is applied in one pass before any Add or Update in a second pass.
        /// Adds insert at the source item's Position, unlike the -1 the other strategies pass.
        /// Change kinds other than these three are ignored.
        /// </summary>
        private void SyncOrderedChildren(fy.SyncItem destination, fy.SyncItem source) {
            using (ik.SyncItemList destinationItems = ik.SyncItemList.Create(destination, this)) {
                using (ik.SyncItemList sourceItems = ik.SyncItemList.Create(source, this)) {
                    List<gq.SyncChange> list = new App.Sync.Diff.SequenceDiffer(this, destinationItems, sourceItems).BuildChanges();
                    foreach (gq.SyncChange current in list) {
                        fy.SyncItem destinationItem = current.Destination;
                        if (current.Kind == Sequences.SequenceKind.Delete) {
                            DeleteObject(destinationItem, source);
                        }
                    }
                    foreach (gq.SyncChange current2 in list) {
                        fy.SyncItem sourceItem = current2.Source;
                        fy.SyncItem destinationItem2 = current2.Destination;
                        Sequences.SequenceKind kind = current2.Kind;
                        if (kind != Sequences.SequenceKind.Update) {
                            if (kind == Sequences.SequenceKind.Add) {
                                AddChildObject(destination, sourceItem, sourceItem.Position);
                            }
                        } else {
                            bool flag = true;
                            if (!AttributesMatch(destinationItem2, sourceItem, true)) {
                                flag = UpdateObject(destinationItem2, sourceItem);
                            }
                            if (flag) {
                                SyncChildren(destinationItem2, sourceItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each source item takes the first unmatched destination item it equals. A destination
        /// item already claimed is not matched again, since the flags are checked inside the loop.
        /// Unflagged destination items are deleted at the end.
        /// </summary>
        private void SyncUnorderedChildren(fy.SyncItem destination, fy.SyncItem source) {
            using (ik.SyncItemList destinationItems = ik.SyncItemList.Create(destination, this)) {
                using (ik.SyncItemList sourceItems = ik.SyncItemList.Create(source, this)) {
                    bool[] array = new bool[destinationItems.Count];
                    foreach (fy.SyncItem sourceItem in sourceItems) {
                        bool matched = false;
                        for (int i = 0; i < destinationItems.Count; i++) {
                            if (array[i]) {
                                continue;
                            }
                            fy.SyncItem destinationItem = destinationItems[i];
                            Assemblies.AssemblyKind order = CompareObjects(destinationItem, sourceItem);
                            if (order == Assemblies.AssemblyKind.Same) {
                                bool flag = true;
                                if (!AttributesMatch(destinationItem, sourceItem, true)) {
                                    flag = UpdateObject(destinationItem, sourceItem);
                                }
                                if (flag) {
                                    SyncChildren(destinationItem, sourceItem);
                                }
                                matched = true;
                                array[i] = true;
                                break;
                            }
                            // An Incomparable pair matches only when all attributes agree, the key
                            // included; then only the children are synced. Example: destinations
                            // [x, y] and sources [y, z]. Source y claims destination y, z finds no
                            // match and is added, and x, left unflagged, is deleted after all adds
                            // and updates.
                            if (order == Assemblies.AssemblyKind.Incomparable && AttributesMatch(destinationItem, sourceItem, false)) {
                                SyncChildren(destinationItem, sourceItem);
                                matched = true;
                                array[i] = true;
                                break;
                            }
                        }
                        if (!matched) {
                            AddChildObject(destination, sourceItem, -1);
                        }
                    }
                    for (int j = 0; j < destinationItems.Count; j++) {
                        if (!array[j]) {
                            DeleteObject(destinationItems[j], source);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first handler that clears the flag is traced and ends the handler loop, and nothing
        /// is deleted. Otherwise the children are deleted depth-first before this item's own
        /// DeleteTree, so the deepest items go first.
        /// </summary>
        private void DeleteTree(fy.SyncItem destination, fy.SyncItem source) {
            bool flag = true;
            if (!destination.Exists) {
                return;
            }
            foreach (WebDeployment.HandlerProvider current in Providers) {
                current.Handler.Delete(this, destination, source, ref flag);
                if (!flag) {
                    destination.Context.Trace(new kn.ChangeRecord(current, Sequences.SequenceKind.Delete, destination));
                    break;
                }
            }
            if (flag) {
                foreach (fy.SyncItem current2 in kh.ChildItemSource.GetChildren(destination, this)) {
                    using (current2) {
                        DeleteTree(current2, source);
                    }
                }
                destination.DeleteTree(this);
            }
        }

        /// <summary>
        /// Uses the same veto rule as DeleteTree but removes only this item through DeleteItem.
        /// Every caller passes as source the parent on the source side, not a counterpart of the
        /// deleted item.
        /// </summary>
        private void DeleteObject(fy.SyncItem destination, fy.SyncItem source) {
            bool flag = true;
            if (!destination.Exists) {
                return;
            }
            foreach (WebDeployment.HandlerProvider current in Providers) {
                current.Handler.Delete(this, destination, source, ref flag);
                if (!flag) {
                    destination.Context.Trace(new kn.ChangeRecord(current, Sequences.SequenceKind.Delete, destination));
                    break;
                }
            }
            if (flag) {
                destination.DeleteItem(this);
            }
        }

        /// <summary>
        /// Each handler may replace the item passed on, so a later handler sees the earlier one's
        /// substitute, and every substitution is traced. A veto stops the chain and is traced with
        /// the item as it then stood. It also makes the method return false, so callers skip the
        /// children.
        /// </summary>
        private bool AddObject(fy.SyncItem destination, fy.SyncItem source) {
            bool result = true;
            fy.SyncItem item = source;
            bool flag = true;
            foreach (WebDeployment.HandlerProvider current in Providers) {
                fy.SyncItem previous = item;
                current.Handler.Add(this, destination, ref item, ref flag);
                if (!flag) {
                    destination.Context.Trace(new kn.ChangeRecord(current, Sequences.SequenceKind.Add, item));
                    break;
                }
                if (previous != item) {
                    destination.Context.Trace(new App.Rules.Events.RuleTraceEvent(current, previous, item, UsesChecksum(item)));
                }
            }
            if (flag) {
                destination.AddFrom(item, this);
            } else {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Works like AddObject for a new child at position; the directory and unordered paths pass
        /// -1. A missing source item is skipped before any handler runs. The added child is then
        /// synced from the original source, not the handler's substitute, and disposed; a null
        /// result from AddChild skips that.
        /// </summary>
        private void AddChildObject(fy.SyncItem destination, fy.SyncItem source, int position) {
            fy.SyncItem item = source;
            if (!source.Exists) {
                return;
            }
            bool proceed = true;
            foreach (WebDeployment.HandlerProvider current in Providers) {
                fy.SyncItem previous = item;
                current.Handler.AddChild(this, destination, ref item, ref proceed);
                if (!proceed) {
                    destination.Context.Trace(new kn.ChangeRecord(current, Sequences.SequenceKind.AddChild, item));
                    break;
                }
                if (previous != item) {
                    destination.Context.Trace(new App.Rules.Events.RuleTraceEvent(current, previous, item, UsesChecksum(item)));
                }
            }
            if (proceed) {
                using (fy.SyncItem child = destination.AddChild(item, position, this)) {
                    if (child != null) {
                        SyncChildren(child, source);
                    }
                }
            }
        }

        /// <summary>
        /// A source that no longer exists turns into a delete of the destination against
        /// source.Parent and returns true. Otherwise handlers may substitute or veto as in
        /// AddObject. A destination whose Exists is false after the handlers is added from the
        /// substituted item instead of updated. A veto still returns true here.
        /// </summary>
        private bool UpdateObject(fy.SyncItem destination, fy.SyncItem source) {
            bool result = true;
            if (!source.Exists) {
                if (destination.Exists) {
                    DeleteObject(destination, source.Parent);
                }
                return result;
            }
            fy.SyncItem item = source;
            destination.Context.Trace(new SyncErrors.ProviderDifferenceException(destination, source, UsesChecksum(item)));
            bool proceed = true;
            foreach (WebDeployment.HandlerProvider current in Providers) {
                fy.SyncItem previous = item;
                current.Handler.Update(this, destination, ref item, ref proceed);
                if (!proceed) {
                    destination.Context.Trace(new kn.ChangeRecord(current, Sequences.SequenceKind.Update, item));
                    break;
                }
                if (previous != item) {
                    destination.Context.Trace(new App.Rules.Events.RuleTraceEvent(current, previous, item, UsesChecksum(item)));
                }
            }
            if (proceed) {
                if (!destination.Exists) {
                    result = AddObject(destination, item);
                } else {
                    destination.UpdateFrom(item, this);
                }
            }
            return result;
        }

        /// <summary>
        /// Orders by item name first; CompareObjectsByKey skips the name, so the directory merge
        /// pairs same-key items with different names and then replaces them.
        /// </summary>
        internal Assemblies.AssemblyKind CompareObjects(fy.SyncItem destination, fy.SyncItem source) {
            return Compare(destination, source, true);
        }

        private Assemblies.AssemblyKind CompareObjectsByKey(fy.SyncItem destination, fy.SyncItem source) {
            return Compare(destination, source, false);
        }

        private Assemblies.AssemblyKind Compare(fy.SyncItem destination, fy.SyncItem source, bool compareNames) {
            if (compareNames) {
                Assemblies.AssemblyKind nameOrder = CompareNames(destination.Name, source.Name);
                if (nameOrder != Assemblies.AssemblyKind.Same) {
                    return nameOrder;
                }
            }
            // Paths decide when either side has one. Example: destination path null against source
            // path "x" is Before, since the comparer orders null first. Equal paths give
            // Incomparable when the destination has a package. Without paths, a destination
            // lacking a key attribute is Incomparable and a source lacking one is After.
            if (destination.Path != null || source.Path != null) {
                Assemblies.AssemblyKind pathOrder = CompareNames(destination.Path, source.Path);
                if (pathOrder == Assemblies.AssemblyKind.Same) {
                    if (destination.Package != null) {
                        return Assemblies.AssemblyKind.Incomparable;
                    }
                    return Assemblies.AssemblyKind.Same;
                } else {
                    return pathOrder;
                }
            } else {
                if (destination.KeyAttribute == null) {
                    return Assemblies.AssemblyKind.Incomparable;
                }
                if (source.KeyAttribute == null) {
                    return Assemblies.AssemblyKind.After;
                }
                Assemblies.AssemblyKind keyOrder = CompareAttributes(destination, destination.KeyAttribute, source, source.KeyAttribute);
                if (keyOrder == Assemblies.AssemblyKind.Same) {
                    ml.ConfigAttribute destinationId;
                    ml.ConfigAttribute sourceId;
                    // Equal keys on a "site" keyed by "name" are then ordered by their "id"
                    // attributes, when both items have one.
                    if (destination.Name == "site" && destination.KeyAttribute.Name == "name" && destination.Attributes.TryGetValue("id", out destinationId) && source.Attributes.TryGetValue("id", out sourceId)) {
                        return ToOrder(destinationId.CompareTo(sourceId));
                    }
                    return Assemblies.AssemblyKind.Same;
                }
                return keyOrder;
            }
        }

        /// <summary>
        /// Ordinal comparison that ignores case: "Web" against "web" is Same, and "a" against "B"
        /// is Before.
        /// </summary>
        private static Assemblies.AssemblyKind CompareNames(string first, string second) {
            return ToOrder(System.StringComparer.OrdinalIgnoreCase.Compare(first, second));
        }

        /// <summary>
        /// Only the sign matters: zero gives Same, negative Before, positive After. This never
        /// yields Incomparable.
        /// </summary>
        private static Assemblies.AssemblyKind ToOrder(int comparison) {
            if (comparison == 0) {
                return Assemblies.AssemblyKind.Same;
            }
            if (comparison < 0) {
                return Assemblies.AssemblyKind.Before;
            }
            return Assemblies.AssemblyKind.After;
        }

        /// <summary>
        /// Starts from the attributes' own CompareTo result, and each handler in turn may replace
        /// it, receiving the current value. Any change is traced along with whether the new value
        /// means equal, and the last handler's value decides the order.
        /// </summary>
        internal Assemblies.AssemblyKind CompareAttributes(fy.SyncItem destination, ml.ConfigAttribute destinationAttribute, fy.SyncItem source, ml.ConfigAttribute sourceAttribute) {
            int num = destinationAttribute.CompareTo(sourceAttribute);
            foreach (WebDeployment.HandlerProvider current in Providers) {
                int previous = num;
                num = current.Handler.CompareAttribute(this, destination, destinationAttribute, source, sourceAttribute, num);
                if (previous != num) {
                    destination.Context.Trace(new abm.AttributeComparisonEvent(current, destination, source, destinationAttribute, num == 0));
                }
            }
            return ToOrder(num);
        }

        /// <summary>
        /// Names must agree ignoring case, and every source attribute must exist on the destination
        /// and compare Same. Both sides need the same attribute count. When checksums apply,
        /// content hashes must also be equal.
        /// </summary>
        internal bool AttributesMatch(fy.SyncItem destination, fy.SyncItem source, bool skipKey) {
            if (!string.Equals(destination.Name, source.Name, System.StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
            using (System.Collections.Generic.IEnumerator<ml.ConfigAttribute> enumerator = source.Attributes.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    ml.ConfigAttribute current = enumerator.Current;
                    ml.ConfigAttribute destinationAttribute;
                    if (!destination.Attributes.TryGetValue(current.Name, out destinationAttribute)) {
                        return false;
                    }
                    // With skipKey, the destination's key attribute is not compared, and for a
                    // "site" keyed by "name" the "id" attribute is skipped too. With skipKey false
                    // every attribute is compared.
                    if (!skipKey || ((destination.KeyAttribute == null || !current.Name.Equals(destination.KeyAttribute.Name)) && (!(destination.Name == "site") || !(destination.KeyAttribute != null) || !(destination.KeyAttribute.Name == "name") || !(destinationAttribute.Name == "id")))) {
                        if (!skipKey || destination.KeyAttribute == null || !current.Name.Equals(destination.KeyAttribute.Name)) {
                            if (CompareAttributes(destination, destinationAttribute, source, current) != Assemblies.AssemblyKind.Same) {
                                return false;
                            }
                        }
                    }
                }
            }
            // Checked after the loop, so a destination with extra attributes fails here even when
            // every source attribute matched.
            if (source.Attributes.Count != destination.Attributes.Count) {
                return false;
            }
            // The checksum test uses the item returned by WebConfigEncryptionSync when there is
            // one, otherwise the source. When checksums apply, a tg.FallbackProvider source never
            // matches.
            fy.SyncItem transformed = App.WebConfigEncryption.WebConfigEncryptionSync.GetTransformedAttribute(source) ?? source;
            if (UsesChecksum(transformed)) {
                if (transformed.Provider is tg.FallbackProvider) {
                    return false;
                }
                if (transformed.Provider.ContentHash != destination.Provider.ContentHash) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Forced mode applies checksums to every item, null included.
        /// </summary>
        private bool UsesChecksum(fy.SyncItem item) {
            return IsForced || (item != null && item.UsesChecksum);
        }

        /// <summary>
        /// Recording any location makes HasChanges true.
        /// </summary>
        internal void ApplyChange(Providers3.ProviderLocation location) {
            _locations.Add(location.ProviderType, location.Offset);
        }

        internal void ReportChange(ze.ContentRootEmptyMessage message) {
            _objectIndex.AddEntry(message);
        }

        public fy.SyncItem WithAttribute(fy.SyncItem source, nb.AttributeData attribute) {
            if (source == null) {
                throw new System.ArgumentNullException("source");
            }
            return source.WithAttribute(attribute);
        }

        /// <summary>
        /// Adds or replaces the value for key. Keys compare case-sensitively, and a null key throws
        /// from the dictionary.
        /// </summary>
        public void SetState(string key, object value) {
            if (_state.ContainsKey(key)) {
                _state.Remove(key);
                _state.Add(key, value);
                return;
            }
            _state.Add(key, value);
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with null.
        /// </summary>
        public object GetState(string key) {
            object result = null;
            _state.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// Built once, in the order of Options.Rules, so later changes to those rules are not
        /// picked up. A rule whose name the registry knows is swapped for the registry's handler,
        /// which takes the rule's HandlerFlag; any other rule is used as given.
        /// </summary>
        public ou.ProviderCollection Providers {
            get {
                if (_providers == null) {
                    _providers = new ou.ProviderCollection();
                    ou.ProviderCollection registered = ip.DeploymentProviderRegistry.CreateRulesCollection();
                    foreach (WebDeployment.HandlerProvider current in Options.Rules) {
                        WebDeployment.HandlerProvider match;
                        if (registered.TryGet(current.ProviderName, out match)) {
                            match.HandlerFlag = current.HandlerFlag;
                            _providers.Add(match);
                        } else {
                            _providers.Add(current);
                        }
                    }
                }
                return _providers;
            }
        }
        internal System.Nullable<int> DepthLimit {
            get {
                return _depthLimit;
            }
            set {
                _depthLimit = value;
            }
        }

        /// <summary>
        /// Passed to every PreSync, and it keeps SyncObject from rewriting the package's declared
        /// parameters.
        /// </summary>
        public bool IsPreview {
            get {
                return _ruleSet.WhatIf;
            }
        }

        /// <summary>
        /// The children of an item that the rules let through: each enabled rule's SyncSource
        /// (for an item of the source) or SyncDestination (of the destination) may leave one out.
        /// </summary>
        internal System.Collections.Generic.IEnumerable<fy.SyncItem> Admit(System.Collections.Generic.IEnumerable<fy.SyncItem> children, fy.SyncItem parent) {
            // The item's root decides the side: children under the source object go through
            // SyncSource, all others through SyncDestination. Every handler is asked and may
            // reverse an earlier handler's choice. Filtering is lazy, and an excluded child is
            // disposed here instead of returned.
            fy.SyncItem root = parent;
            while (root.Parent != null) {
                root = root.Parent;
            }
            foreach (fy.SyncItem child in children) {
                bool include = true;
                foreach (WebDeployment.HandlerProvider provider in Providers) {
                    if (root == _sourceObject) {
                        provider.Handler.SyncSource(this, child, ref include);
                    } else {
                        provider.Handler.SyncDestination(this, child, ref include);
                    }
                }
                if (include) {
                    yield return child;
                } else {
                    child.Dispose();
                }
            }
        }

        /// <summary>
        /// When true, AttributesMatch also compares content hashes for every item.
        /// </summary>
        public bool IsForced {
            get {
                return _ruleSet.UseChecksum;
            }
        }

        public bool IsDeleting {
            get {
                return _ruleSet.DeleteDestination;
            }
        }

        internal Deployment.Sync.SyncRuleSet Options {
            get {
                return _ruleSet;
            }
        }
        public fy.SyncItem SourceObject {
            get {
                return _sourceObject;
            }
        }
        public fy.SyncItem DestinationObject {
            get {
                return _destinationObject;
            }
        }
        internal System.Collections.Generic.List<App.Resolution.PathResolver> ExtraRules {
            get {
                return _extraRules;
            }
            set {
                _extraRules = value;
            }
        }
        /// <summary>
        /// A null or empty locations map counts as no changes, unless an empty content root is
        /// still pending.
        /// </summary>
        internal bool HasChanges {
            get {
                if (_locations == null || _locations.Count <= 0) {
                    return HasPendingContentRoots();
                }
                return true;
            }
        }
    }
}
