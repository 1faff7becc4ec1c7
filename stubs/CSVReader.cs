// Stands in for the CSVReader script from the engine's asset store: splits CSV text into a grid.
public class CSVReader
{
	public static string[,] SplitCsvGrid(string csvText)
	{
		string[] lines = csvText.Split('\n');
		int width = 0;
		string[][] rows = new string[lines.Length][];
		for (int i = 0; i < lines.Length; i++)
		{
			rows[i] = lines[i].TrimEnd('\r').Split(',');
			if (rows[i].Length > width)
				width = rows[i].Length;
		}
		string[,] grid = new string[width, lines.Length + 1];
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[y].Length; x++)
				grid[x, y] = rows[y][x];
		return grid;
	}
}
