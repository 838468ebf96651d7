/*
 * Lists input sources by number, where Both's 3 equals Keyboard's 1 plus Gamepad's 2.
 */
namespace AirportAnarchy
{
    public enum InputType
    {
        None = 0,
        Keyboard = 1,
        Gamepad = 2,
        Both = 3,
    }
}
