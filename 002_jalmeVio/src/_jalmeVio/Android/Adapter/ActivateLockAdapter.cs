/*
 * Binds a list of LockModel entries to list rows, one row per entry, showing serial code, unlock
 * code, facility name and a status text. GetView reuses a recycled row when its Tag already holds
 * a view holder; otherwise it inflates item_activate_lock and caches the four text views in a new
 * holder. The facility name is looked up in the local Repository by FacilityID on every bind.
 * Count, the indexer and GetItemId all read the caller's list, which the adapter holds by
 * reference.
 */
using Android.Runtime;
using Android.Widget;
using Fed.Models.ServerResponses;
using System.Collections.Generic;
using Context = Android.Content.Context;
using _jalmeVio.SQL;

namespace _jalmeVio.Android.Adapter
{
    class ActivateLockAdapter : BaseAdapter<LockModel>
    {
        private readonly Context context;
        private readonly List<LockModel> _activateLockItem;

        public ActivateLockAdapter(Context context, List<LockModel> activateLockItem)
        {
            this.context = context;
            _activateLockItem = activateLockItem;
        }

        public override LockModel this[int position] => _activateLockItem[position];

        /// <summary>
        /// The id is just the position, so an item's id changes if the list is reordered.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var view = convertView;
            // On first creation convertView is null, so the null-conditional gives a null holder
            // and forces inflation below.
            var holder = (view?.Tag as ActivateLockAdapterViewHolder);

            if (holder == null)
            {
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<global::Android.Views.LayoutInflater>().Inflate(Resource.Layout.item_activate_lock, null);
                holder = new ActivateLockAdapterViewHolder
                {
                    SerialCode = view.FindViewById<global::Android.Support.V7.Widget.AppCompatTextView>(Resource.Id.tvSerialCode),
                    UnlockCode = view.FindViewById<global::Android.Support.V7.Widget.AppCompatTextView>(Resource.Id.tvUnlockCode),
                    FacilityName = view.FindViewById<global::Android.Support.V7.Widget.AppCompatTextView>(Resource.Id.tvFacilityName),
                    LockStatus = view.FindViewById<global::Android.Support.V7.Widget.AppCompatTextView>(Resource.Id.tvLockStatus),
                };
                // Keeping the holder on the row's Tag lets later recycles of this row skip the
                // FindViewById lookups.
                view.Tag = holder;
            }

            holder.SerialCode.Text = _activateLockItem[position].SerialCode;
            // Shows "N/A" when the lock has no unlock code yet.
            holder.UnlockCode.Text = _activateLockItem[position].UnlockCode == null ? "N/A" : _activateLockItem[position].UnlockCode;
            // Each FindOne here queries the repository separately, so one row can hit storage
            // twice. A facility id with no match shows "N/A" instead of throwing.
            holder.FacilityName.Text = (Repository.FindOne<Facility>(x => x.FacilityID == _activateLockItem[position].FacilityID)) == null ? "N/A" : Repository.FindOne<Facility>(x => x.FacilityID == _activateLockItem[position].FacilityID)?.FacilityName;
            // Active true shows "Success" and false shows "Failed".
            holder.LockStatus.Text = _activateLockItem[position].Active ? "Success": "Failed";

            return view;
        }

        public override int Count => _activateLockItem.Count;
    }

    class ActivateLockAdapterViewHolder : Java.Lang.Object
    {
        public global::Android.Support.V7.Widget.AppCompatTextView SerialCode { get; set; }
        public global::Android.Support.V7.Widget.AppCompatTextView FacilityName { get; set; }
        public global::Android.Support.V7.Widget.AppCompatTextView UnlockCode { get; set; }
        public global::Android.Support.V7.Widget.AppCompatTextView LockStatus { get; set; }
    }
}
