/*
 * Binds OnboardLock entries to rows showing the serial code and assigned facility name, each with
 * edit and delete icons. Clicks are forwarded to the two EventHandlers passed to the constructor.
 * Each icon's Tag carries its row position. Before the edit handler runs, selectedValue is set to
 * that row's FacilityID so the handler can read it from the adapter. Row views and holders are
 * recycled through the row Tag, as in the activation list.
 */
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Widget;
using _jalmeVio.SQL;
using Fed.Models.ServerResponses;
using System;
using System.Collections.Generic;
using Context = Android.Content.Context;

namespace _jalmeVio.Android.Adapter
{
    class OnboardLockAdapter : BaseAdapter<OnboardLock>
    {
        private readonly Context context;
        private readonly List<OnboardLock> _onboardLock;
        private EventHandler eventHandlerEdit;
        private EventHandler eventHandlerDelete;
        CardView layoutListHead;
        AppCompatButton btnActivateLock;
        /// <summary>
        /// Written only by an edit click; it keeps the FacilityID of the last edited row until the
        /// next edit click.
        /// </summary>
        public int selectedValue;

        public OnboardLockAdapter(Context context, List<OnboardLock> onboardLock, 
            EventHandler eventHandlerEdit, EventHandler eventHandlerDelete, CardView layoutListHead, AppCompatButton btnActivateLock)
        {
            this.context = context;
            _onboardLock = onboardLock;
            this.eventHandlerEdit = eventHandlerEdit;
            this.eventHandlerDelete = eventHandlerDelete;
            this.layoutListHead = layoutListHead;
            this.btnActivateLock = btnActivateLock;
        }

        public override OnboardLock this[int position] => _onboardLock[position];

        public override long GetItemId(int position) => position;

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var view = convertView;
            var holder = (view?.Tag as OnboardLockAdapterViewHolder);

            if (holder == null)
            {
                holder = new OnboardLockAdapterViewHolder();
                view = context.GetSystemService(Context.LayoutInflaterService).JavaCast<global::Android.Views.LayoutInflater>().Inflate(Resource.Layout.item_onboard_lock, null);
                holder.SerialCode = view.FindViewById<global::Android.Support.V7.Widget.AppCompatTextView>(Resource.Id.tvSerialCode);
                holder.FacilityAssigned = view.FindViewById<global::Android.Support.V7.Widget.AppCompatTextView>(Resource.Id.tvFacilityAssigned);
                holder.imgDelete = view.FindViewById<ImageView>(Resource.Id.imgDelete);
                holder.imgEdit = view.FindViewById<ImageView>(Resource.Id.imgEdit);
                view.Tag = holder;
            }

            holder.SerialCode.Text = _onboardLock[position].SerialCode;
            // As in the activation list, a FacilityID that matches no stored facility shows "N/A".
            holder.FacilityAssigned.Text = Repository.FindOne<Facility>(x => x.FacilityID == _onboardLock[position].FacilityID)?.FacilityName ?? "N/A";
            // Both Tags are rewritten on every bind because a recycled row may now show a
            // different position; the click handlers read the Tag instead of capturing position.
            holder.imgEdit.Tag = position;
            holder.imgDelete.Tag = position;

            // Without this guard, every recycle of the row would add another handler, and one tap
            // would fire the delete callback several times.
            if (!holder.imgDelete.HasOnClickListeners)
            {
                holder.imgDelete.Click += (s, o) =>
                {
                    // The sender is the tapped ImageView, whose Tag holds the row position set
                    // during binding.
                    eventHandlerDelete.Invoke(s, o);
                };
            }

            if (!holder.imgEdit.HasOnClickListeners)
            {
                holder.imgEdit.Click += (s, o) =>
                {
                    // Reads the position from the Tag set on the last bind, so it matches the row
                    // as currently shown.
                    var pos = (int)(s as ImageView).Tag;
                    selectedValue = _onboardLock[pos].FacilityID;

                    eventHandlerEdit.Invoke(s, o);

                };
            }

            return view;
        }


        public override int Count => _onboardLock.Count;
    }

    class OnboardLockAdapterViewHolder : Java.Lang.Object
    {
        public global::Android.Support.V7.Widget.AppCompatTextView SerialCode { get; set; }
        public global::Android.Support.V7.Widget.AppCompatTextView FacilityAssigned { get; set; }
        public ImageView imgDelete { get; set; }
        public ImageView imgEdit { get; set; }
    }
}
