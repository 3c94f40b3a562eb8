/*
 * Declares a GPS data kind enum and a COM-visible, late-bound (IDispatch) interface with read-only
 * display and menu text, plus initialize, connect, disconnect, save and load calls that each take
 * a window handle as an int and return a string.
 */
using System;

namespace SoldeVex.CaltaZo.Database
{
    public enum GpsDataType
    {
        Undefined,
        GpsRoute,
        GpsTrack,
        GpsTracksegment,
        GpsTrackpoint,
        GpsWaypoint
    }

    /// <summary>
    /// The fixed Guid is the interface's COM identity, so changing it breaks clients built against
    /// it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3B2D0030-5ECB-48b2-B2F9-2A73AFF3602F")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface IGpsDatabaseAccess
    {
        string GpsDatabaseName { get; }

        string GpsDatabaseTitle { get; }

        string GpsDatabaseHint { get; }

        string GpsInitializeMenuText { get; }

        string GpsSaveDataMenuText { get; }

        string GpsLoadDataMenuText { get; }

        string GpsInitialize(int hwnd);

        string GpsConnect(int hwnd);

        string GpsDisconnect(int hwnd);

        /// <summary>
        /// Data to save arrives as a single XML string.
        /// </summary>
        string GpsSaveData(
            int hwnd, 
            string xmlDataString
        );

        string GpsLoadData(int hwnd);
    }
}
