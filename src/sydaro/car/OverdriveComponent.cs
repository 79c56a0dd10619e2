/*
 * Shows overdrive effects on a car: one model on the car body, one on each of two brake light
 * transforms, and optionally a bonnet-bumper model shown through a camera space effect.
 * EnableOverdrive plays each model's activate animation and shows it. Animation triggers then
 * switch to the looping active animation, or hide a model once its deactivate animation ends.
 * Update attaches shown models to the race layer's M3G world on first use, moves slots 0 to 2 with
 * their transforms, and advances the animations.
 */
using System.Collections.Generic;
using microedition.m3g;
using sydaro.cameras;
using general.math;
using sydaro.layers;
using cynovik;
using Vectormath.Aos;
using cynovik.componentsold;
using cynovik.serialization;
using cynovik.componentsold.transforms;
using general.components;

namespace sydaro.car {

    public class OverdriveComponent : UpdateComponent, AnimPlayer3D.TriggerListener {
	
	    public OverdriveComponent (cynovik.componentsold.Actor car, bool createCameraSpaceEffect) {
            for(int i = 0; i < 3; ++i) {
                m_Models[i] = new Model();
            }
		
		    m_Models[0].Load("/published/models/cars/fx_overdrive.m3g");
		    m_Xforms[0] = car.GetComponent <TransformComponent>(TransformComponent.Type());
		
		    List<BrakelightComponent> brakeLightComponents = new List<BrakelightComponent>();
		    car.GetComponentsInChildren(brakeLightComponents);
		
		    for(int i=0; i<brakeLightComponents.Count; ++i) {
			    // Brake light transforms fill m_Xforms from index 1, matching model slots 1 and 2;
			    // the array has room for two.
			    m_Xforms[i+1] = brakeLightComponents[i].GetActor().GetComponent <TransformComponent>(TransformComponent.Type());
		    }

		    // Load brake light models
		    m_Models[1].Load("/published/models/cars/fx_overdrive_lights.m3g");
		    m_Models[2].Load("/published/models/cars/fx_overdrive_lights.m3g");
		
		    if (createCameraSpaceEffect) {
			    Model bonnetBumperModel = new Model();
			    bonnetBumperModel.Load("/published/models/cars/fx_overdrive_bonnet_bumper.m3g");
				
			    m_CameraSpaceEffect = new CameraSpaceEffect(bonnetBumperModel);
			
			    m_Models[3] = bonnetBumperModel;
		    }
		    else {
			    m_Models[3] = null;
		    }
		
		    // Models start hidden and report animation triggers back to this component.
		    for(int i=0; i<4; ++i) {
			    if (m_Models[i] != null) {
				    m_Models[i].GetGroup().SetRenderingEnable(false);
				    m_Models[i].GetAnimPlayer3D().SetTriggerListener(this);
			    }
		    }
	    }
	
	    public override void Destructor() {
            for (int i = 0; i < 4; ++i) {
			    if (m_Models[i] != null) {
				    m_Models[i].Destructor();
				    m_Models[i] = null;
			    }
		    }
		    base.Destructor();
	    }

	    public override void Update(Timestep timestep) {
            for (int i = 0; i < 4; ++i) {
			    if (m_Models[i] != null && m_Models[i].GetGroup().IsRenderingEnabled()) {
				    // Test if group needs to be added to m3g world
				    if (m_Models[i].GetGroup().GetParent() == null) {
					    cynovik.app.Application.GetApplication().GetRaceLayer().GetM3GWorld().AddChild(m_Models[i].GetGroup());
					
					    if (m_CameraSpaceEffect != null && i == 3) {
						    cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene().GetCameraControllerManager().AddCameraSpaceEffect(m_CameraSpaceEffect);
					    }
				    }
				
				    // Update transform (except bonnet)
				    if (i < 3) {
					    m_Models[i].GetGroup().SetTransformTo(m_Xforms[i].GetWorldTransform());
				    }
				
				    // Update animation
				    m_Models[i].GetAnimPlayer3D().UpdateAnim(timestep.GetMilliseconds());
			    }
		    }
	    }
	
	    public void OnAnimTrigger(string triggerId, AnimPlayer3D source) {
            for (int i = 0; i < 4; ++i) {
			    if (m_Models[i].GetAnimPlayer3D() == source) {
				    // EndActivate switches to the looping ACTIVE animation. EndDeactivate hides
				    // the model, which stops its updates.
				    if (triggerId == "EndActivate") {
					    m_Models[i].GetAnimPlayer3D().SetAnim("ACTIVE", AnimPlayer3D.ANIMFLAG_LOOP);
					    return;
				    }
				    if (triggerId == "EndDeactivate") {
					    m_Models[i].GetGroup().SetRenderingEnable(false);
				    }
				    return;
			    }
		    }
	    }
		
	    public void EnableOverdrive() {
            for (int i = 0; i < 4; ++i) {
			    if (m_Models[i] != null) {
				    m_Models[i].GetAnimPlayer3D().SetAnim("ACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
				    m_Models[i].GetGroup().SetRenderingEnable(true);
			    }
		    }
		    if (m_CameraSpaceEffect != null)
			    m_CameraSpaceEffect.SetEnabled(true);
	    }
	
	    /// <summary>
	    /// Models stay shown while DEACTIVATE plays and are hidden by its end trigger, but the
	    /// camera space effect is turned off at once.
	    /// </summary>
	    public void DisableOverdrive() {
            for (int i = 0; i < 4; ++i) {
			    if (m_Models[i] != null) {
				    m_Models[i].GetAnimPlayer3D().SetAnim("DEACTIVATE", AnimPlayer3D.ANIMFLAG_NONE);
			    }
		    }
		
		    // Disable camera space effect
		    if (m_CameraSpaceEffect != null)
			    m_CameraSpaceEffect.SetEnabled(false);
	    }
	
	    public static ComponentType Type() {
		    return result;
	    }
		
        public override ComponentType GetType () {
		    return OverdriveComponent.Type();
	    }
	
	    /// <summary>
	    /// The registry's create callback returns null. Instances come from the constructor, which
	    /// needs the car actor.
	    /// </summary>
	    public static Component Create() {
		    return null;
	    }

	    public static new void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer) {
	    }
		
	    private static ComponentType result = new ComponentType("OverdriveComponent", UpdateComponent.Type(), new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
		
	    private Model[] m_Models = new Model[4];
	    private TransformComponent[] m_Xforms = new TransformComponent[3];
	
	    private CameraSpaceEffect m_CameraSpaceEffect;
    }

}
