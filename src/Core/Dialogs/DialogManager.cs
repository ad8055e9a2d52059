/*
 * Keeps the map's dialogs in a repository and tracks which one is running. LoadMap rebuilds the
 * repository from "dialog" children, each with "node" children that carry enter and leave action
 * lists and transitions. SaveMap writes the same shape back, so a saved map reloads with each
 * dialog's progress. StartDialog and StopDialog switch the running dialog, stopping the old one
 * before another starts.
 */
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    /// <summary>
    /// Holds the map's dialogs (its "dialogs" section) and the one that is running.
    /// </summary>
    public class DialogManager : IMapLoader
    {
        public DialogManager()
        {
            Repository = new DialogRepository();
        }

        /// <summary>
        /// Null while no dialog is running.
        /// </summary>
        public Dialog CurrentDialog { get; private set; }
        public DialogRepository Repository { get; private set; }

        /// <summary>
        /// Stops the running dialog and starts the named one where it was left.
        /// </summary>
        public void StartDialog(string dialogName)
        {
            Dialog dialog = Repository.GetDialog(dialogName);
            // An unknown name only logs a warning; the dialog already running keeps running.
            if (dialog == null)
            {
                Logger.Log("No dialog " + dialogName, LogLevel.Warning);
                return;
            }
            // The old dialog gets its Stop before the new one starts. If the running dialog's own
            // name is started again, that dialog is stopped and then started.
            StopDialog();
            Logger.Log("Starting dialog " + dialogName, LogLevel.Log);
            CurrentDialog = dialog;
            dialog.Start();
        }

        public void StopDialog()
        {
            if (CurrentDialog == null)
                return;
            CurrentDialog.Stop();
            CurrentDialog = null;
        }

        public void LoadMap(IGraphSerializer element)
        {
            // Only the reference is dropped: the running dialog's Stop is not called before the
            // repository is emptied and refilled.
            CurrentDialog = null;
            Repository.Clear();
            foreach (IGraphSerializer dialogNode in element.GetChildNodes("dialog"))
            {
                // A missing current attribute leaves CurrentNodeName null, which SaveMap mirrors
                // by skipping the attribute.
                var dialog = new Dialog
                {
                    Name = dialogNode.GetAttribute("name", ""),
                    StartNodeName = dialogNode.GetAttribute("start", ""),
                    CurrentNodeName = dialogNode.GetAttribute("current", (string)null),
                    Exhausted = dialogNode.GetAttribute<bool>("exhausted", false)
                };
                foreach (IGraphSerializer nodeNode in dialogNode.GetChildNodes("node"))
                    dialog.AddNode(LoadNode(nodeNode));
                // Add stores dialogs by name, so when two dialogs share a name, the later one
                // wins.
                Repository.Add(dialog);
            }
        }

        private static DialogNode LoadNode(IGraphSerializer nodeNode)
        {
            var node = new DialogNode
            {
                Name = nodeNode.GetAttribute("name", ""),
                Text = nodeNode.GetAttribute("text", ""),
                Speaker = nodeNode.GetAttribute("speaker", ""),
                FollowUp = nodeNode.GetAttribute("followUp", (string)null)
            };
            // Enter and leave lists stay unset when their child is absent; SaveMap writes those
            // children only for non-null lists.
            IGraphSerializer enterNode = nodeNode.GetChildNode("onenter");
            if (enterNode != null)
                node.OnEnterActions = ActionFactory.FromXml(enterNode.GetChildNodes("action"), true);
            IGraphSerializer leaveNode = nodeNode.GetChildNode("onleave");
            if (leaveNode != null)
                node.OnLeaveActions = ActionFactory.FromXml(leaveNode.GetChildNodes("action"), true);
            foreach (IGraphSerializer transitionNode in nodeNode.GetChildNodes("transition"))
            {
                // A transition defaults to active when the attribute is missing. Its actions sit
                // directly under the transition node, not inside a wrapper child.
                node.AddTransition(new Transition
                {
                    Id = transitionNode.GetAttribute<int>("id", 0),
                    Text = transitionNode.GetAttribute("text", ""),
                    TargetNode = transitionNode.GetAttribute("target", ""),
                    Active = transitionNode.GetAttribute<bool>("active", true),
                    Actions = ActionFactory.FromXml(transitionNode.GetChildNodes("action"), true)
                });
            }
            return node;
        }

        public void SaveMap(IGraphSerializer element)
        {
            foreach (Dialog dialog in Repository.Dialogs)
            {
                IGraphSerializer dialogNode = element.CreateChildNode("dialog");
                dialogNode.SetAttribute("name", dialog.Name);
                dialogNode.SetAttribute("start", dialog.StartNodeName);
                // Current is optional on both the load and save side, while exhausted and the
                // other attributes are always written.
                if (dialog.CurrentNodeName != null)
                    dialogNode.SetAttribute("current", dialog.CurrentNodeName);
                dialogNode.SetAttribute("exhausted", dialog.Exhausted);
                foreach (DialogNode node in dialog.Nodes)
                {
                    IGraphSerializer nodeNode = dialogNode.CreateChildNode("node");
                    nodeNode.SetAttribute("name", node.Name);
                    nodeNode.SetAttribute("text", node.Text);
                    nodeNode.SetAttribute("speaker", node.Speaker);
                    if (node.FollowUp != null)
                        nodeNode.SetAttribute("followUp", node.FollowUp);
                    if (node.OnEnterActions != null)
                        ActionFactory.Save(node.OnEnterActions, nodeNode.CreateChildNode("onenter"));
                    if (node.OnLeaveActions != null)
                        ActionFactory.Save(node.OnLeaveActions, nodeNode.CreateChildNode("onleave"));
                    foreach (Transition transition in node.Transitions)
                    {
                        IGraphSerializer transitionNode = nodeNode.CreateChildNode("transition");
                        transitionNode.SetAttribute("id", transition.Id);
                        transitionNode.SetAttribute("text", transition.Text);
                        transitionNode.SetAttribute("target", transition.TargetNode);
                        transitionNode.SetAttribute("active", transition.Active);
                        // Saves into the transition node itself with no wrapper child, mirroring
                        // how LoadNode reads a transition's actions.
                        ActionFactory.Save(transition.Actions, transitionNode);
                    }
                }
            }
        }
    }
}
