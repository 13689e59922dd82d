/// <summary>
/// Reading back the 3x3 occupancy grid of a rotation (the other half of GJIsoObjectRotation).
/// </summary>
public partial class GJIsoObjectRotation
{
	/// <summary>
	/// data_grid_ser holds the grid row by row, '+' for a taken cell: "+  +  +  " is the left
	/// column. A missing character reads as free.
	/// </summary>
	private void DeserializeDataGrid()
	{
		_data_grid = new bool[3, 3];
		string s = data_grid_ser ?? string.Empty;
		for (int j = 0; j < 3; j++)
			for (int i = 0; i < 3; i++)
			{
				int n = j * 3 + i;
				_data_grid[i, j] = n < s.Length && s[n] == '+';
			}
	}
}
