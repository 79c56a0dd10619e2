namespace cynovik.debug {

// An entry of the debug menu that can be triggered and annotated
public abstract class IAction {
	public abstract string GetAnnotation();
	public abstract void OnAction();

	/// <summary>
	/// By default Serialize and Deserialize do nothing, so stateless actions need not override
	/// them.
	/// </summary>
	public virtual void Deserialize(cynovik.serialization.Object object_,string name) {
	}

	public virtual void Serialize(cynovik.serialization.Object object_,string name) {
	}

	public virtual bool Actionable() {
		return(true);
	}
}

}
