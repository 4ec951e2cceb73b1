/*
 * Lists countries as name and dialling-prefix pairs and narrows them by a search string. The
 * nested filter copies the starting list into _originalData on its first run and always matches
 * against that snapshot. It passes results across as JavaHolder-wrapped objects, which
 * PublishResults unwraps into _items before refreshing the list. Each search therefore starts from
 * the full list rather than from the previous result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Exception = System.Exception;

namespace Flamingo.Droid
{
    public class SelectCountryAdapter: BaseAdapter<Tuple<string, string>>, IFilterable
    {
        /// <summary>
        /// The pairs currently shown; replaced by each published filter result.
        /// </summary>
        private IList<Tuple<string, string>> _items;
        /// <summary>
        /// Null until the first filtering pass, then the unfiltered list that every search runs
        /// against.
        /// </summary>
        private IList<Tuple<string,string>> _originalData;
        private Activity _context;

        public SelectCountryAdapter(Activity context, IList<Tuple<string,string>> items)
        {
            _items = items;
            _context = context;
            Filter = new SelectCountryFilter(this);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Tuple<string, string> this[int position]
        {
            get
            {
                return _items[position];
            }
        }

        public override int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            if (view == null)
                view = _context.LayoutInflater.Inflate(Resource.Layout.SelectCountryRow, null);

            var item = _items[position];
            // A pair of "Spain" and "34" shows as "Spain (+34)".
            view.FindViewById<TextView>(Resource.Id.nameLabel).Text = string.Format("{0} (+{1})",item.Item1,item.Item2);

            return view;
        }

        public Android.Widget.Filter Filter { get; private set;}

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        private class SelectCountryFilter: Android.Widget.Filter
        {
            private readonly SelectCountryAdapter _adapter;

            public SelectCountryFilter(SelectCountryAdapter adapter)
            {
                _adapter = adapter;
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                var returnObj = new FilterResults();

                // Each entry is Tuple<CountryName, CountryPhonePrefix>.
                var results = new List<Tuple<string, string>>();

                if (_adapter._originalData == null)
                {
                    _adapter._originalData = _adapter._items;
                }

                if (constraint == null) return returnObj;

                // An empty constraint becomes an empty search string, which every name contains,
                // so the full list is returned.
                var searchString = constraint.Length() > 0 ? constraint.ToString().ToLower() : string.Empty;

                if (_adapter._originalData != null && _adapter._originalData.Any())
                {
                    // Names match anywhere, ignoring case; prefixes match from their start with
                    // any plus sign removed, so "+4" matches prefixes "44" and "49".
                    results.AddRange(
                        _adapter._originalData.Where(x => x.Item1.ToLower().Contains(searchString) || x.Item2.ToLower().StartsWith(searchString.Replace("+",string.Empty)))
                    );
                }

                // Tuples are wrapped so they can cross the Java filter API; FromArray turns the
                // wrapped array into the single Java object stored in Values.
                returnObj.Values = FromArray(results.Select(r => r.ToJavaObject()).ToArray());
                returnObj.Count = results.Count;

                constraint.Dispose();

                return returnObj;
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                // ToNetObject disposes each wrapper as it unwraps it, and the using block disposes
                // the Values container.
                using (var values = results.Values)
                    _adapter._items = values.ToArray<Java.Lang.Object>()
                        .Select(r => r.ToNetObject<Tuple<string,string>>()).ToList();

                // Refreshing after replacing _items makes the list redraw with the new Count and
                // rows.
                _adapter.NotifyDataSetChanged();

                constraint.Dispose();
                results.Dispose();
            }
        }
    }
}
