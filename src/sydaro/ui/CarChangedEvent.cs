/*
 * A named event carrying a car id and a drive-forward flag. Subclasses supply the event type and
 * name.
 */
using cynovik.serialization;

namespace sydaro.ui
{

public class CarChangedEvent : cynovik.BaseEvent
{
	public bool m_DriveForward;
    public string m_CarID;
    
	public CarChangedEvent(sydaro.GameEvent.GameEvent Type, string Name, string carID, bool driveForward) : base((int)Type, Name) 
    {
        m_CarID = carID;
        m_DriveForward = driveForward;
	}
}
}
