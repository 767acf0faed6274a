// Stand-in for the maker's delegate types (DRAVEVIO.Robotics.Paint), which are not part of this project.
namespace DRAVEVIO.Robotics.Paint
{
	public delegate void Handler();

	public delegate void Handler<T>(T sender);

	public delegate void Handler<T1, T2>(T1 sender, T2 value);

	public delegate void Handler<T1, T2, T3>(T1 sender, T2 value1, T3 value2);
}
