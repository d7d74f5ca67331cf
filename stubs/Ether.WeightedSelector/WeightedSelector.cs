// Stands in for Ether.WeightedSelector: items drawn at random in proportion to their integer weights.
using System;
using System.Collections.Generic;

namespace Ether.WeightedSelector
{
    public class SelectorOptions
    {
    }

    public class WeightedItem<T>
    {
        public T Value;
        public int Weight;

        public WeightedItem(T value, int weight)
        {
            Value = value;
            Weight = weight;
        }
    }

    public class WeightedSelector<T>
    {
        internal readonly List<WeightedItem<T>> Items = new List<WeightedItem<T>>();
        internal int[] CumulativeWeights;

        /// <summary>
        /// The options argument is ignored in this stub, unlike the library, whose selector keeps
        /// its options and uses them when adding and selecting items.
        /// </summary>
        public WeightedSelector(SelectorOptions options = null)
        {
        }

        // Items of weight 0 or less can never be drawn and are dropped.
        public void Add(WeightedItem<T> item)
        {
            if (item.Weight <= 0)
                return;
            Items.Add(item);
            CumulativeWeights = null;
        }

        public void Add(T item, int weight) { Add(new WeightedItem<T>(item, weight)); }

        public void CalculateCumulativeWeights()
        {
            CumulativeWeights = new int[Items.Count];
            int sum = 0;
            for (int i = 0; i < Items.Count; i++)
                CumulativeWeights[i] = sum += Items[i].Weight;
        }

        public T Select()
        {
            if (CumulativeWeights == null)
                CalculateCumulativeWeights();
            return new Algorithm.SingleSelector<T>(this).Select();
        }
    }
}

namespace Ether.WeightedSelector.Algorithm
{
    public class SingleSelector<T>
    {
        private readonly WeightedSelector<T> _selector;

        public SingleSelector(WeightedSelector<T> weightedSelector) { _selector = weightedSelector; }

        // Uses the cumulative weights as last calculated.
        public T Select()
        {
            int[] cw = _selector.CumulativeWeights;
            int r = Random.Shared.Next(cw[cw.Length - 1]);
            int i = Array.BinarySearch(cw, r + 1);
            return _selector.Items[i < 0 ? ~i : i].Value;
        }
    }
}
