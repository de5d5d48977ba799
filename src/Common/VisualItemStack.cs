namespace Common
{
    public partial class VisualItemStack<T>
    {
        private IVisualItemSegue _currentSegue;

        /// <summary>
        /// Plays the segue between the two items; one still playing is first jumped to its end,
        /// so only the newest transition runs.
        /// </summary>
        private void segueFromTo(T from, T to, bool reverse = false)
        {
            if (_currentSegue != null)
            {
                var previous = _currentSegue;
                _currentSegue = null;
                previous.jump();
            }

            var segue = _segueFactory.createSegue(from, to, reverse);
            _currentSegue = segue;
            segue.segue(() =>
            {
                if (_currentSegue == segue)
                    _currentSegue = null;
            });
        }
    }
}
