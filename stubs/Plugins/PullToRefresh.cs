// Stand-in replacement for the PullToRefresh library (UIRefreshControl): the list's pull-to-refresh control; the headless player pulls it with Pull().
// A pull raises OnRefresh unless a refresh is running; EndRefreshing() ends it, and a refresh nobody ends is dropped after 5 s.
using UnityEngine;
using UnityEngine.Events;

namespace PullToRefresh
{
    public class UIRefreshControl : MonoBehaviour
    {
        public UnityEvent OnRefresh = new UnityEvent();
        bool refreshing;
        float pulledAt;

        public bool Pull()
        {
            if (refreshing && Time.time - pulledAt < 5f) return false;
            refreshing = true;
            pulledAt = Time.time;
            OnRefresh.Invoke();
            return true;
        }

        public void EndRefreshing() => refreshing = false;
    }
}
