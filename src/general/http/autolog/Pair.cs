/*
 * Two small holder classes each pair one identifier, an AutologEventID or an AutologVehicleID,
 * with a string. The constructor sets both public fields, and no code here validates or changes
 * them.
 */
namespace general.http.autolog
{
    public class AutologPairEvent
    {
        public AutologEventID first;
        public string second;

        public AutologPairEvent(AutologEventID _first, string _second)
        {
            first = _first;
            second = _second;
        }
    }

    public class AutologPairVehicle
    {
        public AutologVehicleID first;
        public string second;

        public AutologPairVehicle(AutologVehicleID _first, string _second)
        {
            first = _first;
            second = _second;
        }
    }
}
