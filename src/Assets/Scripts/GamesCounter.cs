/*
 * Counts finished games across sessions. The lazily created single instance reads the stored count
 * once. Each Increase adds one, writes and saves it immediately, then raises CounterChanged.
 */
using System;
namespace Assets.Scripts
{
    public class GamesCounter
    {
        public event EventHandler CounterChanged;
        private static GamesCounter _instance;
        private int _counter;
        private GamesCounter()
        {
            // A missing key yields 0.
            _counter = ZPlayerPrefs.GetInt("games_counter", 0, true);
        }

        public static GamesCounter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GamesCounter();
                }
                return _instance;
            }
        }

        public int Counter => _counter;


        public void Increase()
        {
            _counter++;
            ZPlayerPrefs.SetInt("games_counter", _counter);
            ZPlayerPrefs.Save();
            OnCounterChanged();
        }

        protected virtual void OnCounterChanged()
        {
            CounterChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
