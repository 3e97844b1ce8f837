/*
 * Carries one touch event's pointer id, action type, location and contact state; all four are set
 * in the constructor and have private setters, so handlers can only read them.
 */
using System;

using Xamarin.Forms;

namespace LanteTor.Touch
{
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
