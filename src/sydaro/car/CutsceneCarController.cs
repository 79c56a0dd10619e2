/*
 * Holds a car on fixed inputs during cutscenes: full throttle, no brake or handbrake, and centred
 * steering. Reset and OnSetVehicle write the same four inputs, and the other hooks and OnUpdate do
 * nothing, so the inputs stay as set until something else writes them.
 */
namespace sydaro.car
{
    public class CutsceneCarController : Controller
    {
        public CutsceneCarController()
        {
        }

        public override void Reset()
        {
            base.Reset();

            // by default, the steering will still be engaged so that we don't lose reactivity when exiting the cutscene.
            VehicleInputStateComponent inputComponent = GetVehicleInputStateComponent();
            inputComponent.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, 0.0f);
            inputComponent.SetInput(VehicleInputStateComponent.InputType.Brake, 0.0f);
            inputComponent.SetInput(VehicleInputStateComponent.InputType.Handbrake, 0.0f);
            inputComponent.SetInput(VehicleInputStateComponent.InputType.Throttle, 1.0f);
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
        }

        protected override void OnSetVehicle()
        {
            // Same inputs as in Reset, so a newly assigned vehicle starts the same way as after a
            // reset; changing one set means changing the other.
            VehicleInputStateComponent inputComponent = GetVehicleInputStateComponent();
            inputComponent.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, 0.0f);
            inputComponent.SetInput(VehicleInputStateComponent.InputType.Brake, 0.0f);
            inputComponent.SetInput(VehicleInputStateComponent.InputType.Handbrake, 0.0f);
            inputComponent.SetInput(VehicleInputStateComponent.InputType.Throttle, 1.0f);
        }

        protected override void OnSetTrackComponent()
        {
        }

        protected override void OnUpdate(cynovik.Timestep timestep)
        {
        }
    }
}
