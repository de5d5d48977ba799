using System;

namespace Game.Auxiliary
{
    /// <summary>
    /// A fixed table of values spread evenly over [0, 1) in shuffled order; each randomizer walks
    /// it from the place its seed names, so any run of TableSize draws holds every value once.
    /// </summary>
    public class PseudorandomTable : IPseudorandomTable
    {
        private const int TableSize = 100;
        private readonly double[] _table = new double[TableSize];

        public PseudorandomTable()
        {
            var random = new Random(TableSize);
            for (int i = 0; i < TableSize; i++)
                _table[i] = (i + 0.5) / TableSize;
            for (int i = TableSize - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                double value = _table[i];
                _table[i] = _table[j];
                _table[j] = value;
            }
        }

        public IRandom getRandomizer(int seed = 0)
        {
            IRandom randomizer = new TableRandom(_table);
            randomizer.init(seed);
            return randomizer;
        }

        private class TableRandom : IRandom
        {
            private readonly double[] _table;
            private int _position;

            public TableRandom(double[] table)
            {
                _table = table;
            }

            public void init(int seed)
            {
                _position = ((seed % _table.Length) + _table.Length) % _table.Length;
            }

            public double next()
            {
                double value = _table[_position];
                _position = (_position + 1) % _table.Length;
                return value;
            }
        }
    }
}
