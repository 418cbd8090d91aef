/*
 * Drives the running game through a Session to check the map views: the desktop map camera
 * following the rig, panning, zooming and recentring; markers placed on tour stops that show their
 * titles; and the XR map dragged and zoomed with a controller ray. Each test starts a session for
 * a platform and mode, sends input commands with Run and reads live values with Get. Most tests
 * end by requiring that no errors were logged. Camera state is compared as a printed position and
 * size, so any move or zoom shows up as a text difference.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Xunit;

/// <summary>
/// The desktop map and the XR map.
/// </summary>
public class MapTests
{
    /// <summary>
    /// Path prefix for the desktop map's buttons and surface; the commands address scene objects by
    /// these slash paths.
    /// </summary>
    const string Map = "Desktop Canvas/Desktop Map";

    /// <summary>
    /// Camera position and orthographic size in one string, so a single equality shows whether the
    /// view moved or zoomed at all.
    /// </summary>
    static string Camera(Session s) => s.Get(() => MapManager.mapCamera.transform.position + " " + MapManager.mapCamera.orthographicSize);

    static float CameraX(Session s) => s.Get(() => MapManager.mapCamera.transform.position.x);

    [Fact]
    public void TheDesktopMapFollowsPansZoomsAndRecentres()
    {
        using (var s = new Session())
        {
            s.Start("Desktop", "Exploration");
            // Expected starting view: camera at height 100 with orthographic size 50.
            Assert.Equal("(0.00, 100.00, -10.00) 50", Camera(s));
            // Moving forward for a second changes the rig's z, which the map must then follow.
            s.Run("press RightClick", "release RightClick", "press Move 0,1", "wait 1", "release Move");
            float z = s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.z);
            Assert.Equal(z, s.Get(() => MapManager.mapCamera.transform.position.z), 3);
            // Panning stops following; recentring gives it back.
            s.Run("click " + Map + "/Pan Up", "wait 0.1");
            // A pan step is half the orthographic size: at size 50, Pan Up moves x from 0 to 25.
            Assert.Equal(25f, CameraX(s), 2);
            s.Run("click " + Map + "/Recenter");
            Assert.False(s.Get(() => MapManager.ManualOverrideActive));

            // Scrolling two steps on the map zooms in from 50 to 45 and turns the manual override
            // on again.
            s.Run("scroll " + Map + " 2");
            Assert.Equal(45f, s.Get(() => MapManager.mapCamera.orthographicSize), 2);
            Assert.True(s.Get(() => MapManager.ManualOverrideActive));
            // A huge outward scroll is expected to stop at 130 and the following inward scroll of
            // 19 to stop at 10, so these act as the zoom limits.
            s.Run("scroll " + Map + " -200");
            Assert.Equal(130f, s.Get(() => MapManager.mapCamera.orthographicSize), 2);
            s.Run("scroll " + Map + " 19");
            Assert.Equal(10f, s.Get(() => MapManager.mapCamera.orthographicSize), 2);

            s.Run("click " + Map + "/Pan Up");
            // Same rule at size 10: Pan Up moves x from 0 to 5.
            Assert.Equal(5f, CameraX(s), 2);
            s.Run("click " + Map + "/Pan Right");
            // Pan Right moves the view along negative z by the same half size, 5 units.
            Assert.Equal(z - 5f, s.Get(() => MapManager.mapCamera.transform.position.z), 2);
            s.Run("drag " + Map + " 0 40");
            // A drag of 0, 40 moves x further along; only that it passed 5.5 is checked.
            Assert.True(CameraX(s) > 5.5f);
            string moved = Camera(s);
            // With the override on, the view stays where it was dragged after the pointer leaves
            // and time passes.
            s.Run("hover", "wait 0.5");
            Assert.Equal(moved, Camera(s));

            s.Run("click " + Map + "/Recenter");
            Assert.Equal(0f, CameraX(s), 2);
            // After a drag, moving the rig sideways is expected to bring the camera back onto the
            // rig's x.
            s.Run("hover", "drag " + Map + " 0 40", "hover", "press Move 1,0", "wait 0.5", "release Move");
            Assert.Equal(s.Get(() => GameObject.FindGameObjectWithTag("DesktopRig").transform.position.x), CameraX(s), 3);

            // Selecting the mosaic opens the annotation panel, which hides the desktop map until
            // its close button is pressed.
            s.Run("press RightClick", "release RightClick", "click World/Mosaic");
            Assert.DoesNotContain(Map, s.Run("show Desktop Canvas"));
            Assert.Contains(Map, s.Run("click Desktop Canvas/Annotation Panel/Background/Close", "show Desktop Canvas"));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void MarkersSitAtTheirStopsAndTellTheirTitle()
    {
        using (var s = new Session())
        {
            // Writes the tours before the game starts, so their stops and markers exist when the
            // exhibition loads.
            TourFiles.WriteThree(s.DataPath);
            s.Start("Desktop", "Exhibition");
            // Each of the six stops gets one marker placed exactly on it; sorting the titles keeps
            // the comparison independent of scene order.
            Assert.Equal(new[] { "Apse", "Crypt", "Door", "Entrance", "Gate", "Nave" }, s.Get(() => Object.FindObjectsOfType<MapMarkerInteractable>()
                .Where(m => m.transform.position == m.tourStop.transform.position).Select(m => m.tourStop.title).OrderBy(t => t).ToArray()));
            // Fitted around the markers: they span 15 along z, less than the smallest view of 10, which
            // gets its padding.
            Assert.Equal(10f + 10f / 3.5f, s.Get(() => MapManager.mapCamera.orthographicSize), 2);

            // Hovering a marker writes its stop title into the status line and shows a marker in
            // the world at that stop.
            string shown = s.Run("hover Door/Marker", "show " + Map + "/Status Line", "show Door");
            Assert.Contains("MapStatusText: text=\"Door\"", shown);
            Assert.Contains("Door/World Marker", shown);
            // The status line follows the pointer, 20 to the right of the mouse in screen x.
            Assert.Equal(s.Get(() => UnityEngine.InputSystem.Mouse.current.position.ReadValue().x + 20),
                s.Get(() => GameObject.Find("Desktop Canvas/Desktop Map/Status Line").transform.position.x), 2);
            // Moving the pointer onto the bare map clears both the status line and the world
            // marker.
            shown = s.Run("hover " + Map, "show " + Map, "show Door");
            Assert.DoesNotContain("Status Line", shown);
            Assert.DoesNotContain("World Marker", shown);
            // Leaving the marker for a toolbar button, off the map, clears them as well.
            shown = s.Run("hover Door/Marker", "hover Desktop Canvas/Toolbar/Intro", "show " + Map, "show Door");
            Assert.DoesNotContain("Status Line", shown);
            Assert.DoesNotContain("World Marker", shown);
            // Clicking the Apse marker moves the desktop rig to that stop within 1.2 s.
            Assert.Contains("pos=(0.00, 1.60, 5.00)", s.Run("click Apse/Marker", "wait 1.2", "show Desktop Rig"));
        }
    }

    [Fact]
    public void TheXrMapDragsAndZoomsUnderTheRay()
    {
        using (var s = new Session())
        {
            s.Start("VR", "Exploration");
            const string xrMap = "XR Rig/Camera Offset/LeftHand Controller/Map Panel/XR Map";
            const string hand = "XR Rig/Camera Offset/RightHand Controller";
            // The ray comes to rest on the map before the press.
            s.Run("pose XR Rig/Camera Offset/LeftHand Controller -0.2 1.2 0.3 0 0 200", "wait 1", "xr hover " + xrMap, "wait 2");
            // The map reacts to the press only once the ray has settled on it and it reports being
            // hovered.
            Assert.Contains("hovered", s.Run("show " + xrMap));
            string before = Camera(s);
            s.Run("press UIPress");
            // While the press drags the map, the right-hand ray casts against layer 10 alone.
            Assert.Equal(1 << 10, s.Get(() => (int)GameObject.Find("RightHand Controller").GetComponent<XRRayInteractor>().raycastMask));
            Assert.True(s.Get(() => MapManager.ManualOverrideActive));
            // Moving the right hand with the button held drags the view; on release the ray mask
            // returns to its other value.
            s.Run("pose " + hand + " 0.2 1.25 0.3", "wait 0.2", "release UIPress");
            Assert.NotEqual(before, Camera(s));
            Assert.Equal(0x1E20, s.Get(() => (int)GameObject.Find("RightHand Controller").GetComponent<XRRayInteractor>().raycastMask));

            float size = s.Get(() => MapManager.mapCamera.orthographicSize);
            // Holding Scroll while the ray is on the map zooms in.
            s.Run("xr hover " + xrMap, "press Scroll 0,1", "wait 0.1");
            Assert.True(s.Get(() => MapManager.mapCamera.orthographicSize) < size);
            float z = s.Get(() => GameObject.FindGameObjectWithTag("XRRig").transform.position.z);
            // While Scroll is held, the move input leaves the rig where it is, so the stick serves
            // the map alone.
            s.Run("press Move 0,1", "wait 0.3", "release Move");
            Assert.Equal(z, s.Get(() => GameObject.FindGameObjectWithTag("XRRig").transform.position.z), 3);
            // Once Scroll is released, the same move input moves the rig again.
            s.Run("release Scroll", "press Move 0,1", "wait 0.3", "release Move");
            Assert.NotEqual(z, s.Get(() => GameObject.FindGameObjectWithTag("XRRig").transform.position.z));
            Assert.Equal("", s.Errors);
        }
    }

    [Fact]
    public void InExhibitionTheXrMapRayPointsAtMarkersAndGoesToTheirStops()
    {
        using (var s = new Session())
        {
            // The same three tours as in the desktop marker test, so Door and its stop exist.
            TourFiles.WriteThree(s.DataPath);
            s.Start("VR", "Exhibition");
            const string xrMap = "XR Rig/Camera Offset/LeftHand Controller/Map Panel/XR Map";
            // After posing the left hand, pointing the ray at the Door marker fills the XR map's
            // status text and shows the world marker, as on the desktop.
            s.Run("pose XR Rig/Camera Offset/LeftHand Controller -0.2 1.2 0.3 0 0 200", "wait 1", "xr hover Door/Marker");
            Assert.Contains("MapStatusText: text=\"Door\"", s.Run("show " + xrMap));
            Assert.Contains("Door/World Marker", s.Run("show Door"));
            string before = Camera(s);
            // A press and drag that starts on a marker leaves the map camera where it was.
            s.Run("press UIPress", "pose XR Rig/Camera Offset/RightHand Controller 0.2 1.25 0.3", "wait 0.2", "release UIPress");
            Assert.Equal(before, Camera(s));

            // Selecting the marker moves the XR rig to the Door stop within 1.5 s; only the first
            // line of the rig's dump is checked.
            s.Run("xr select Door/Marker", "wait 1.5");
            Assert.Contains("pos=(3.00, 0.24, -9.00)", s.Run("show XR Rig").Split('\n')[0]);
            Assert.Equal("", s.Errors);
        }
    }
}
