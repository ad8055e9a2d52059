/*
 * Dialog keeps a named set of nodes and moves a current position through them, running leave,
 * transition and enter actions on each move and then raising DialogChanged. Start resumes at
 * CurrentNodeName or falls back to StartNodeName. TakeTransition and MoveToFollowUp read
 * _currentNode, so Start must have set a node first. The speaker of each node entered joins a
 * bounded list of active characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    public class Dialog
    {
        private event EventHandler<DialogEventArgs> DialogChangedInvoker;
        public event EventHandler<DialogEventArgs> DialogChanged
        {
            add { DialogChangedInvoker += value; }
            remove { DialogChangedInvoker -= value; }
        }
        
        private DialogNode _currentNode;
        private readonly List<DialogNode> _nodes;
        private readonly List<String> _activeCharacters;
        public bool Exhausted { get; set; }
        public String Name { get; set; }          
        public String StartNodeName { get; set; }
        public String CurrentNodeName { get; set; }
        /// <summary>
        /// Caps the number of active characters kept by AddCharacter.
        /// </summary>
        public int MaxCharacters = 2;

        public DialogNode CurrentNode { get { return _currentNode; } }
        public IEnumerable<DialogNode> Nodes { get { return _nodes; } }

        public Dialog()
        {
            _nodes = new List<DialogNode>();
            _activeCharacters = new List<String>();
        }

        public void AddNode(DialogNode node)
        {
            _nodes.Add(node);
        }

        public void RemoveNode(DialogNode node)
        {
            _nodes.Remove(node);
        }

        public DialogNode Start()
        {
            // Marks the dialog as used as soon as it starts; Reset sets it back to false.
            Exhausted = true;
            if (CurrentNodeName == null) 
                CurrentNodeName = StartNodeName;

            return MoveToNode(CurrentNodeName);
        }

        public DialogNode TakeTransition(int transitionId)
        {
            // transitionId must match an entry in the current node's ActiveTransitions.
            var transition = _currentNode.ActiveTransitions.FirstOrDefault(t => t.Id == transitionId);
            // The taken transition stays inactive until Transition.Reset sets Active back to true.
            transition.Active = false;
            return MoveToNode(transition.TargetNode, transition);
        }
         
        public DialogNode MoveToFollowUp()
        {
            if (_currentNode.FollowUp == null)
                return null;

            return MoveToNode(_currentNode.FollowUp);
        }


        internal void Stop()
        {
            if (_currentNode != null && _currentNode.OnLeaveActions != null)
                _currentNode.OnLeaveActions.ExecuteAll();

            _currentNode = null;
        }

        private DialogNode MoveToNode(string targetNodeName, Transition transition = null)
        {
            // Order is fixed: leave actions of the old node, then transition actions, then enter
            // actions of the new node.
            if (_currentNode != null && _currentNode.OnLeaveActions != null) 
                _currentNode.OnLeaveActions.ExecuteAll();

            if (transition != null && transition.Actions != null)
            {
                transition.Actions.ExecuteAll();
            }

            // An empty target ends the move with null after leave and transition actions have run,
            // and _currentNode keeps pointing at the old node.
            if (String.IsNullOrEmpty(targetNodeName)) 
                return null;
                
            CurrentNodeName = targetNodeName;
            // The name must exist in _nodes, because GetNode returns null otherwise and the next
            // line reads from it.
            _currentNode = GetNode(CurrentNodeName);
                
            if (_currentNode.OnEnterActions != null)
                _currentNode.OnEnterActions.ExecuteAll();

            if (!string.IsNullOrEmpty(_currentNode.Speaker))
                AddCharacter(_currentNode.Speaker, -1);

            FireDialogChanged();

            return _currentNode;
        }


        public DialogNode GetNode(String nodeName)
        {
            return _nodes.FirstOrDefault(each => each.Name == nodeName);
        }               

        public void AddCharacter(String character, int index = -1)
        {
            // A character already in the list keeps its place.
            if (_activeCharacters.Contains(character))
                return;

            // A negative index counts back from the end. With MaxCharacters 2 and [A], adding B at
            // -1 gives 1+1-1=1, so the list becomes [A,B]. Adding C to [A,B] gives 2-1=1 and
            // [A,C,B], and then index 0 is dropped, leaving [C,B].
            if (index < 0)
            {
                if (_activeCharacters.Count < MaxCharacters)
                    index = _activeCharacters.Count + 1 + index;
                else
                    index = MaxCharacters + index;
            }

            _activeCharacters.Insert(index, character);


            if (_activeCharacters.Count > MaxCharacters)
                _activeCharacters.RemoveAt(0);
        }

        public void RemoveCharacter(String character)
        {
            if (_activeCharacters.Contains(character))
                _activeCharacters.Remove(character);
        }

        public IEnumerable<String> GetActiveCharacters()
        {
            return _activeCharacters;
        }

        private void FireDialogChanged()
        {
            if (DialogChangedInvoker != null)
                DialogChangedInvoker(this, new DialogEventArgs(this));
        }

        public void Reset()
        {
            // Active characters are not cleared here.
            _currentNode = null;
            CurrentNodeName = null;
            Exhausted = false;
            foreach (var node in Nodes) node.Reset();
        }
    }
}
