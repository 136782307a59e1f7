/*
 * States of a camera lookup: loading, found, none found, or error.
 */
namespace Flex.Client.Components.PhotoTaking
{
    public enum CameraState
    {
        LoadingCameras,
        FoundCameras,
        NoCamerasFound,
        Error,
    }
}
