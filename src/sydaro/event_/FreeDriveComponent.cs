/*
 * Sets up and runs a free drive event. Deserialize reads an intro cinematic state from the scene
 * data, falling back to a placeholder, and always gives a placeholder in-race state. Initialize
 * loads the selected car for the local player, as a cop in white or as a racer in the saved
 * colour, before the base race set-up, then queues the intro. When the intro completes, the
 * in-race state is queued and entered. Reset goes back to the intro, and starting the race puts
 * the local driver on the start line.
 */
namespace sydaro.event_ {
    using cynovik.app;
    using cynovik.componentsold;
    using sydaro.car;
    using sydaro.event_.state;
    using Object = cynovik.serialization.Object;

    // Free drive: the player's car alone on the track with the traffic, no opponents, goal or timer. It never
    // ends by itself; the player leaves it from the pause menu.
    public class FreeDriveComponent : RaceComponent {
        private static readonly ComponentType result = new ComponentType(
                "FreeDriveComponent", RaceComponent.Type(),
                new ComponentType.CreateCallback(Create),
                new ComponentType.DeserializeCallback(Deserialize));

        public new static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return result;
        }

        public static Component Create() {
            return new FreeDriveComponent();
        }

        public new static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer) {
            RaceComponent.Deserialize(component, object_, sceneDeserializer);

            FreeDriveComponent freeDrive = component as FreeDriveComponent;
            CinematicStateComponent introState = freeDrive.GetRaceStateFromDatabase<CinematicStateComponent>(
                    object_.GetObject("IntroState"), sceneDeserializer, CinematicStateComponent.Type());
            // When the scene data gives no intro state, a placeholder keeps GetIntroState non-null
            // for Initialize, which hooks its completion.
            if (introState == null) {
                introState = freeDrive.CreatePlaceholderState<CinematicStateComponent>();
            }
            freeDrive.SetIntroState(introState);
            freeDrive.SetInRaceState(freeDrive.CreatePlaceholderState<InRaceStateComponent>());
        }

        public override void Initialize(EventLoaderTask loader) {
            SetRaceDescription(loader.GetRaceDescription());
            Application app = Application.GetApplication();
            sydaro.gamedata.CareerType.CareerType career = app.GetProgressionManager().GetSelectedCareer();
            CarDescriptionComponent carDescription = app.GetGameDescription().GetCarDescription(app.GetProgressionManager().GetSelectedCar(career), career);
            bool isCop = career == sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
            cynovik.Color color = isCop ? cynovik.Color.WHITE : app.GetProgressionManager().GetCarColor(carDescription.GetID());
            RaycastDriver player = LoadRaycastDriver(loader, isCop ? "Cop" : "Racer", carDescription, new PlayerCarController(), true, isCop, color);
            player.SetFlipFlags(6);

            base.Initialize(loader);

            // Initialize needs Deserialize to have set the intro state first, since this hooks the
            // completion callback on it.
            GetIntroState().SetOnCompleteCallback(OnIntroComplete);
            SetNextState(GetIntroState());
        }

        protected override void OnDriverAdded(Driver driver) {
            // Every driver added gets its power-ups loaded; the cast uses as, so a driver that is
            // not a RaycastDriver is passed as null.
            LoadPowerUps(driver as RaycastDriver, true);
        }

        protected override void OnReset() {
            SetNextState(GetIntroState());
        }

        protected override void OnStartRace() {
            sydaro.track.TrackComponent track = GetNFSScene().GetTrackComponent();
            // Puts the local driver at the track's line position through a one-off
            // StartPositionComponent, then advances into the queued state.
            new StartPositionComponent(GetLocalDriver(), track, track.GetLinePosition(), 1, 0.0f, 0.0f).SetDriverToStartPosition();
            AdvanceState();
        }

        protected override void OnIntroComplete() {
            // The base handling runs first; the in-race state is then queued and entered at once
            // by AdvanceState.
            base.OnIntroComplete();
            SetNextState(GetInRaceState());
            AdvanceState();
        }
    }
}
