/// <summary>
/// A component of a pooled object: Restart runs when the pool hands the object out, Shutdown when
/// it takes the object back.
/// </summary>
public interface IRecyclable
{
	void Restart();
	void Shutdown();
}
