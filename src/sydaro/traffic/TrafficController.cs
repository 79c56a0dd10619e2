/*
 * Turns a TrafficDriver's state into vehicle input on each update: full throttle and no brake
 * while driving, otherwise no throttle and full brake. Vehicle and track changes need no handling
 * here.
 */
using cynovik;
using sydaro.car;
using sydaro.track;

namespace sydaro.traffic
{
    public class TrafficController : Controller
    {
        public TrafficController(TrafficDriver trafficDriver)
        {
            m_TrafficDriver = trafficDriver;
        }

        protected override void OnSetVehicle()
        {
        }

        protected override void OnSetTrackComponent()
        {
        }

        protected override void OnUpdate(Timestep timestep)
        {
            VehicleInputStateComponent inputComponent = GetVehicleInputStateComponent();

            // Every state other than driving, such as braking, collided or avoiding, results in
            // full braking.
            if (m_TrafficDriver.GetState() == TrafficDriver.CarState.CARSTATE_DRIVING)
            {
                inputComponent.SetInput(VehicleInputStateComponent.InputType.Throttle, 1.0f);
                inputComponent.SetInput(VehicleInputStateComponent.InputType.Brake, 0);
            }
            else
            {
                inputComponent.SetInput(VehicleInputStateComponent.InputType.Throttle, 0);
                inputComponent.SetInput(VehicleInputStateComponent.InputType.Brake, 1.0f);
            }
        }

        TrafficDriver m_TrafficDriver;
    }
}
