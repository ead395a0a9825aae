/*
 * Declares a content object's contract: an id and title, byte data for project, user definitions
 * and design, running on a canvas, showing at a position, clearing, and notifications for
 * broadcasts, aborts, halts and configuration state.
 */
using System;
using System.Windows.Controls;

namespace hs_client_framework
{
    public interface IQuadContent
    {
        void init(int _id, string _title);
        void onProjectData(Byte[] _data);
        void onUserDefData(Byte[] _data);
        void onDesignData(Byte[] _data);
        void run(Canvas _display);
        void show(int _pos);
        void clear();
        int _id { get; set; }
        string _title { set; get; }

        void onBroadcast(string _key, string _value);
        void onAbortAction();
        void onHaltPlugin();
        void onSetConfigState(bool _state);
    }
}
