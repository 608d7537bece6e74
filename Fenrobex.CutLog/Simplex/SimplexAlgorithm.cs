namespace Fenrobex.CutLog.Simplex
{
    /// <summary>
    /// Double-based tableau pivoting. The last element of each row's Variables is the free term.
    /// The iteration count grows by one per completed pivot.
    /// </summary>
    public class SimplexAlgorithm
    {
        private SimplexGrid _grid;
        private int iterations;

        public int Iterations
        {
            get { return iterations; }
        }

        public SimplexGrid Grid
        {
            get { return _grid; }
        }

        /// <summary>
        /// Конструктор алгоритма симплекс метода
        /// </summary>
        /// <param name="sg">Основная симплекс таблица</param>
        public SimplexAlgorithm(SimplexGrid sg)
        {
            _grid = sg;
            iterations = 0;
        }

        /// <summary>
        /// Алгоритм симплекс преобразований
        /// </summary>
        /// <param name="maximize">Тип задачи:Максимизация / Минимизация</param>
        /// <returns>Успешность преобразования</returns>
        public int Transform(bool maximize)
        {
            if (_grid == null) return 0;


            //найти максимальный отриц. элемент в Objective-строке
            var minMaxElem = 0.0;
            var tm = double.MaxValue; // t.min
            var objectiveRow = this._grid.Rows[_grid.ObjectiveRowIdx];

            if (maximize)
            {
                var lastColIdx = -1; int k = 0;
                foreach (double val in objectiveRow.Variables)
                {
                    // Because the test is <=, the later column wins among equal values.
                    if (val <= minMaxElem)
                    {
                        minMaxElem = val;
                        lastColIdx = k;
                    }
                    k++;
                }

                if (minMaxElem == 0 && iterations == 0) return 0;//экстремумов нет
                if (minMaxElem == 0) return 0;

                _grid.PivotColIdx = lastColIdx;

               // найти опорный элемент
                for (int i = 0; i < _grid.Rows.Count; i++)
                {
                    SimplexGridRow sgRow = _grid.Rows[i];

                    // Skips the objective row and entries in the pivot column that are not
                    // positive. The ratio is the free term over that entry.
                    if (false == sgRow.IsObjective && sgRow[_grid.PivotColIdx] > 0)
                    {
                        var t = (sgRow[sgRow.Variables.Length - 1] / sgRow[_grid.PivotColIdx]);
                        if (t < tm)
                            tm = t;//выбор опорного элемента

                        // On equal ratios the later row becomes the pivot row.
                        if (tm == t)
                            _grid.PivotRowIdx = i;
                    }
                }
                // No row bounds the entering column (the problem is unbounded): nothing is pivoted.
                if (tm == double.MaxValue) return 0;
            }
            else
            {
                var lastRowIdx = -1;
                // Minimisation picks the constraint row with the most negative free term.
                var lastColIdx = _grid.Rows[0].Variables.Length - 1; //последняя колонка для всех строк

                for (int i = 0; i < _grid.Rows.Count; i++)
                {
                    //отриц. элемент в расчетном столбце на текущей итеррации
                    var val = _grid.Rows[i].Variables[lastColIdx];
                    if (val <= minMaxElem && !_grid.Rows[i].IsObjective)
                    {
                        lastRowIdx = i;
                        minMaxElem = val;
                    }
                }

                if (minMaxElem == 0 && iterations == 0) return 0;//экстремумов нет
                if (minMaxElem == 0) return 0;

                tm = double.MaxValue;
                var minColIdx = -1;

                //1. найти min отношение свободного члена к отрицательному элементу строки (завис. переменной)
                for (int iCol = 0; iCol < _grid.Rows[0].Variables.Length - 1; iCol++)
                {
                    // The indexer is [col, row]: iCol walks the columns of lastRowIdx.
                    if (_grid[iCol, lastRowIdx] < 0 && objectiveRow[iCol] != 0)
                    {
                        var ratio = objectiveRow[iCol] / _grid[iCol, lastRowIdx];
                        if (ratio <= tm){
                            tm = ratio;
                            minColIdx = iCol;//номер колонки в которой свободный элемент дает min отношение
                        }
                    }
                }

                // No negative entry in that row (no feasible solution): nothing is pivoted.
                if (minColIdx == -1) return 0;
                _grid.PivotColIdx = minColIdx;// не PivotRowIdx т.к. для минимизации опорный элемент найден как отношение и вычислен относ. минимального столбца, а не строки
                _grid.PivotRowIdx = lastRowIdx;
            }

            var pivot = _grid[_grid.PivotColIdx, _grid.PivotRowIdx];

            // построить новую таблицу
            // пересчет элементов опорной строки
            for (int col = 0; col < _grid.Rows[_grid.PivotRowIdx].Variables.Length; col++)
                _grid[col, _grid.PivotRowIdx] = _grid[col, _grid.PivotRowIdx] / pivot;

            // все остальные элементы
            int rowIdx = 0;
            foreach (SimplexGridRow row in _grid.Rows)
            {
                if (rowIdx != _grid.PivotRowIdx)
                {
                    // Read once before the loop, because this row's pivot-column cell is
                    // overwritten inside it.
                    var pivotCol = _grid[_grid.PivotColIdx, rowIdx];
                    for (int col = 0; col < row.Variables.Length; col++)
                    {
                        var val = _grid[col, rowIdx];
                        var pivotRow = _grid[col, _grid.PivotRowIdx];
                        _grid[col, rowIdx] = val - pivotCol * pivotRow;
                    }
                }
                rowIdx++;
            }
            iterations++;
            return 1;//успешное преобразование
        }

    }

}
