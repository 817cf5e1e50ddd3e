/// <summary>
/// Mutable pair holding two values of independent types in public fields.
/// </summary>
public class MyTuple<T1, T2> {
	public T1 value1;
	public T2 value2;

	public MyTuple(T1 v1, T2 v2) {
		value1 = v1;
		value2 = v2;
	}
}
