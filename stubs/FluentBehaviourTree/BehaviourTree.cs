// Stands in for FluentBehaviourTree: builder, sequence/selector/action nodes, ticked without memory (each pass starts at the root).
using System;
using System.Collections.Generic;

namespace FluentBehaviourTree
{
    public struct TimeData
    {
        public float deltaTime;

        public TimeData(float deltaTime) { this.deltaTime = deltaTime; }
    }

    public enum BehaviourTreeStatus
    {
        Success,
        Failure,
        Running
    }

    public interface IBehaviourTreeNode
    {
        BehaviourTreeStatus Tick(TimeData time);
    }

    internal class ActionNode : IBehaviourTreeNode
    {
        private readonly Func<TimeData, BehaviourTreeStatus> _fn;

        public ActionNode(Func<TimeData, BehaviourTreeStatus> fn) { _fn = fn; }

        public BehaviourTreeStatus Tick(TimeData time) { return _fn(time); }
    }

    // A sequence goes on while its children succeed, a selector while they fail; any other
    // result (Running included) ends the pass and is returned.
    internal class CompositeNode : IBehaviourTreeNode
    {
        private readonly BehaviourTreeStatus _goOn;
        public readonly List<IBehaviourTreeNode> Children = new List<IBehaviourTreeNode>();

        public CompositeNode(BehaviourTreeStatus goOn) { _goOn = goOn; }

        public BehaviourTreeStatus Tick(TimeData time)
        {
            foreach (IBehaviourTreeNode child in Children)
            {
                BehaviourTreeStatus s = child.Tick(time);
                if (s != _goOn)
                    return s;
            }
            return _goOn;
        }
    }

    public class BehaviourTreeBuilder
    {
        private IBehaviourTreeNode _lastClosed;
        private readonly Stack<CompositeNode> _open = new Stack<CompositeNode>();

        public BehaviourTreeBuilder Do(string name, Func<TimeData, BehaviourTreeStatus> fn) { return Splice(new ActionNode(fn)); }

        public BehaviourTreeBuilder Condition(string name, Func<TimeData, bool> fn)
        {
            return Do(name, t => fn(t) ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Failure);
        }

        public BehaviourTreeBuilder Sequence(string name) { return Open(new CompositeNode(BehaviourTreeStatus.Success)); }
        public BehaviourTreeBuilder Selector(string name) { return Open(new CompositeNode(BehaviourTreeStatus.Failure)); }

        // Adds a finished tree as a child of the open sequence or selector.
        public BehaviourTreeBuilder Splice(IBehaviourTreeNode subTree)
        {
            _open.Peek().Children.Add(subTree);
            return this;
        }

        public BehaviourTreeBuilder End()
        {
            _lastClosed = _open.Pop();
            return this;
        }

        // The node closed by the last End.
        public IBehaviourTreeNode Build() { return _lastClosed; }

        private BehaviourTreeBuilder Open(CompositeNode node)
        {
            if (_open.Count > 0)
                _open.Peek().Children.Add(node);
            _open.Push(node);
            return this;
        }
    }
}
