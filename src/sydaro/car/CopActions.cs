/*
 * Runs one cop AI action at a time out of a set keyed by integer id. Each action is added with a
 * weight and receives the clamped difficulty. Actions are started explicitly through StartAction.
 * When the active action reports finished during Update, the manager clears it and makes a
 * weighted random pick among the actions whose CanStart returns true. Lateral offset and
 * rubber-banding queries go to the active action, with neutral results when none runs.
 */
using System.Collections.Generic;
using Vectormath.Aos;
using general.filters;
using cynovik.componentsold.transforms;
using sydaro.layers;
using cynovik;
using sydaro.debug;
using System;
using microedition.m3g;
using sydaro.event_;
using sydaro.cameras;
using general.components;
using cynovik.componentsold;

namespace sydaro.car {

    public class CopAIActionManager {
		
	    public class CopAIActionState {
		
		    public CopAIActionState() {
			    m_Action = null;
			    m_Weight = 0;
		    }
		
		    public CopAIActionState(CopAIAction action, float weight) {
                m_Action = action;
                m_Weight = weight;
		    }
		
		    public CopAIAction GetAction() { return m_Action; }
		    public float GetWeight() { return m_Weight; }
		
		    public void SetWeight(float weight) { m_Weight = weight; }

		    private CopAIAction m_Action;
		    private float m_Weight;
	    }
	
	    public CopAIActionManager(InterceptorCopAIController controller) {
		    m_Controller = controller;
		    m_Difficulty = 0.0f;
		
		    m_Actions = new Dictionary<int, CopAIActionManager.CopAIActionState>();
		    m_ActiveActionId = -1;
            m_AvailableActionWeights = new List<float>();
	    }
	
	    public InterceptorCopAIController GetController() {
		    return m_Controller;
	    }
		
	    public void SetDifficulty(float difficulty) {
		    // Difficulty is clamped to 0..1 before each registered action is told.
		    m_Difficulty = cynovik.math.math.clamp(difficulty, 0.0f, 1.0f);
		
		    foreach (var pair in m_Actions)
		    {
			    pair.Value.GetAction().OnSetDifficulty(m_Difficulty);
		    }
	    }
		
	    public float GetDifficulty() {
		    return m_Difficulty;
	    }

	    public bool IsActionActive() {
		    return (m_ActiveActionId >= 0);
	    }

	    public void AddAction(int id, CopAIAction action) {
		    AddAction(id, action, 1.0f);
	    }

	    public void AddAction(int id, CopAIAction action, float weight) {
		    // A repeated id is ignored, so the first action registered under an id stays.
		    if (m_Actions.ContainsKey(id)) {
			    return;
		    }
		
		    m_Actions[id] = new CopAIActionState(action, weight);

		    action.OnAddedToManager(this);
		    action.OnSetDifficulty(m_Difficulty);
	    }
		
	    public void SetActionWeight(int id, float weight) {
		    CopAIActionState action;
            if (!m_Actions.TryGetValue(id, out action)) {
			    return;
		    }
		
		    action.SetWeight(weight);
	    }

	    public void StartAction(int id) {
		    // Cancels the running action first. When called from GoToNextAction, the active id is
		    // already -1, so the finished action is not cancelled. The id must be registered,
		    // because its state is dereferenced.
		    CopAIAction previousAction = GetActiveAction();
		    if (previousAction != null) {
			    previousAction.Cancel();
		    }
		
		    CopAIActionState action;
            m_Actions.TryGetValue(id, out action);
		
		    m_ActiveActionId = id;

		    action.GetAction().Start();
	    }

	    public void Update(Timestep timestep) {
		    CopAIAction action = GetActiveAction();
		    if (action == null) {
			    return;
		    }
		
		    action.Update(timestep);
		
		    // Only a finishing action leads to a new pick. With nothing active, Update returns
		    // early, so the first action, or a restart after no action could start, needs
		    // StartAction.
		    if (action.IsFinished()) {
			    action.AcknowledgeFinished();
			
			    // Action is no longer active
			    m_ActiveActionId = -1;

			    // Go to next action now
			    GoToNextAction();
		    }
	    }
		
	    public bool CalculateLateralOffsetPreTraffic(ref float lateralOffset) {
		    CopAIAction action = GetActiveAction();
		    if (action != null) {
			    // Without an active action the offset is left untouched and false is returned.
			    return action.CalculateLateralOffsetPreTraffic(ref lateralOffset);
		    }
		
		    return false;
	    }

	    public bool CalculateLateralOffsetPostTraffic(ref float lateralOffset) {
		    CopAIAction action = GetActiveAction();
		    if (action != null) {
			    return action.CalculateLateralOffsetPostTraffic(ref lateralOffset);
		    }
		    return false;
	    }

	    public float CalculateRubberBandingOffset() {
		    CopAIAction action = GetActiveAction();
		    if (action != null) {
			    return action.CalculateRubberBandingOffset();
		    }
		    return 0.0f;
	    }

	    //
	    // CopAIActionManager private
	    //
	    private CopAIAction GetActiveAction() {
		    // Id -1 yields null, which callers use to test for no active action.
		    if (!IsActionActive())
			    return null;
			
		    return m_Actions[m_ActiveActionId].GetAction();
	    }

        /// <summary>
        /// Picks an index in [0, nLimit) with probability proportional to the positive weights. If
        /// no weight is positive, the pick is uniform. Fewer than two entries return nLimit - 1: 0
        /// for one entry and -1 for none. Example: weights 1, 0, 3 give a total of 4. A draw of 2.5
        /// passes index 0 (leaving 1.5), skips index 1 and returns 2.
        /// </summary>
        private static int RandomUint32WeightedChoice(System.Random r, int nLimit, List<float> weights) {
		    // Special cases
		    if (nLimit < 2) {
			    return nLimit - 1;
		    }
		
		    float totalWeight = 0.0f;
		    for (int i = 0; i < nLimit; ++i) {
			    float weight = weights[i];
			    if (weight >0.0f) {
				    totalWeight += weight;
			    }
		    }
		
		    if (totalWeight <= 0.0f) {
			    return r.Next(nLimit);
		    }
		
		    float rand = (float)r.NextDouble() * totalWeight;
		    for (int i = 0; i < nLimit; ++i) {
			    float weight = weights[i];
			    if (weight > 0.0f) {
				    if (rand < weight) {
					    return i;
				    }
				    else {
					    rand -= weight;
				    }
			    }
		    }
		
		    // Reached when float rounding leaves rand past every positive weight.
		    return nLimit - 1;
	    }
		
	    private void GoToNextAction() {
		    // The scratch lists are cleared and refilled on every call. Indices and weights stay
		    // parallel, in dictionary enumeration order.
		    m_AvailableActionIndices.Clear();
		    m_AvailableActionWeights.Clear();
		
		    // No current action, find a willing action
		    foreach (var actionPair in m_Actions)
		    {
			    if (actionPair.Value.GetAction().CanStart()) {
				    m_AvailableActionIndices.Add(actionPair.Key);
				    m_AvailableActionWeights.Add(actionPair.Value.GetWeight());
			    }
		    }

		    int count = m_AvailableActionWeights.Count;
		    
		    // Anything available?
		    if (count > 0) {
			    int weightedRandomIndex = RandomUint32WeightedChoice(cynovik.app.Application.GetRandomFast(), count, m_AvailableActionWeights);
			    // Maps the position among the candidates back to the action id.
			    int actionIndex = m_AvailableActionIndices[weightedRandomIndex];
			    StartAction(actionIndex);
		    }
	    }

	
	    // ENCAPSULATION:
	    private InterceptorCopAIController m_Controller;
        private float m_Difficulty;
        private Dictionary<int, CopAIActionState> m_Actions;
        private int m_ActiveActionId;
	
	    // TEMP:
        private List<int> m_AvailableActionIndices = new List<int>();
        private List<float> m_AvailableActionWeights = new List<float>();
	
    }
}
