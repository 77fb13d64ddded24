/*
 * Holds the shared barrage state: a lazily created singleton exposes an observable list of
 * entries, a stack of entries and the newest message model. Changes to the list and the message
 * raise both OnPropertyChanged and Notify. Dispose empties and drops the list and stack, then
 * clears the instance, so the next Instance read builds a fresh manager with new empty
 * collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using MireRa.CommonUtils;
using ELBEBEX.Device.Pen;

namespace MireRa.Modules.Barrage
{
    public class BarrageMsgManager : ObservableObject
    {
        private static BarrageMsgManager _instance = new BarrageMsgManager();

        public static BarrageMsgManager Instance
        {
            // Recreates the manager when Dispose has set _instance to null.
            get { return _instance ?? (_instance = new BarrageMsgManager()); }
        }

        public static void Dispose()
        {
            if (_instance != null)
            {
                _instance.Clear();
                _instance = null;
            }
        }

        private void Clear()
        {
            if (SourceItems != null)
            {
                SourceItems.Clear();
                // Assigning null goes through the setter and raises change notifications; a later
                // getter read hands back a new empty collection, not null.
                SourceItems = null;
            }

            if (BarrageMsgStack != null)
            {
                BarrageMsgStack.Clear();
                BarrageMsgStack = null;
            }
        }

        private ObservableCollection<IBarrageEntry> sourceItems;
        public ObservableCollection<IBarrageEntry> SourceItems
        {
            get
            {
                if (sourceItems == null)
                {
                    sourceItems = new ObservableCollection<IBarrageEntry>();
                }
                return sourceItems;
            }
            set
            {
                // An assignment that Equals the current collection raises no notification.
                if (Equals(sourceItems, value))
                {
                    return;
                }

                sourceItems = value;
                OnPropertyChanged("SourceItems");
                Notify("SourceItems");
            }
        }

        /// <summary>
        /// Public field: replacing it raises no notification.
        /// </summary>
        public Stack<IBarrageEntry> BarrageMsgStack = new Stack<IBarrageEntry>();

        private BarrageMsgModel _newBarrageMsg;
        public BarrageMsgModel NewBarrageMsg
        {
            get { return _newBarrageMsg; }
            set
            {
                if (Equals(_newBarrageMsg, value))
                {
                    return;
                }

                _newBarrageMsg = value;
                OnPropertyChanged("NewBarrageMsg");
                Notify("NewBarrageMsg");
            }
        }
    }
}
