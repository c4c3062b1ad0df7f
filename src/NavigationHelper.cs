using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// Gamepad navigation: which element the event system has selected, and the explicit links
    /// between buttons laid out in a line or a grid. Inactive and missing buttons are left out of
    /// a line; a grid keeps its cells' places.
    /// </summary>
    public static class NavigationHelper
    {
        public enum Axis
        {
            Horizontal,
            Vertical,
        }

        public static void SetNavigationSelectable(Selectable selectable)
        {
            EventSystem.current?.SetSelectedGameObject(selectable != null ? selectable.gameObject : null);
        }

        public static void ClearNavigationSelectable()
        {
            SetNavigationSelectable(null);
        }

        public static bool IsCurrentlySelectedInNavigation(Selectable selectable)
        {
            return selectable != null && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == selectable.gameObject;
        }

        /// <summary>
        /// Links the shown buttons one after another along the axis; wrap links the last back to
        /// the first.
        /// </summary>
        public static void SetButtonNavigation(Axis axis, IList<GameUIButton> buttons, bool wrap = false)
        {
            var line = new List<GameUIButton>();
            foreach (GameUIButton button in buttons)
            {
                if (button != null && button.gameObject.activeSelf)
                {
                    line.Add(button);
                }
            }
            for (int i = 0; i < line.Count; i++)
            {
                GameUIButton previous = i > 0 ? line[i - 1] : wrap ? line[line.Count - 1] : null;
                GameUIButton next = i < line.Count - 1 ? line[i + 1] : wrap ? line[0] : null;
                Link(line[i], axis == Axis.Vertical ? previous : null, axis == Axis.Vertical ? next : null,
                    axis == Axis.Horizontal ? previous : null, axis == Axis.Horizontal ? next : null);
            }
        }

        /// <summary>
        /// Buttons in rows of the given width, row by row; wrap links each row's and column's
        /// ends together.
        /// </summary>
        public static void SetGridButtonNavigationRowFirst(IList<GameUIButton> buttons, int columns, bool wrap = true)
        {
            SetGrid(buttons, columns, wrap);
        }

        /// <summary>
        /// A grid whose missing cells (null) are stepped over.
        /// </summary>
        public static void SetGridButtonNavigationWithNullElements(IList<GameUIButton> buttons, int columns)
        {
            SetGrid(buttons, columns, false);
        }

        /// <summary>
        /// Rows alternate in width, the first rows being firstRowColumns wide, the next
        /// secondRowColumns, and so on; up and down go to the nearest cell by position in the row.
        /// </summary>
        public static void SetGridButtonAlternatingRows(IList<GameUIButton> buttons, int firstRowColumns, int secondRowColumns)
        {
            var rows = new List<List<GameUIButton>>();
            for (int start = 0, row = 0; start < buttons.Count; row++)
            {
                int width = row % 2 == 0 ? firstRowColumns : secondRowColumns;
                var cells = new List<GameUIButton>();
                for (int i = start; i < start + width && i < buttons.Count; i++)
                {
                    cells.Add(buttons[i]);
                }
                rows.Add(cells);
                start += width;
            }
            for (int row = 0; row < rows.Count; row++)
            {
                for (int column = 0; column < rows[row].Count; column++)
                {
                    Link(rows[row][column],
                        row > 0 ? rows[row - 1][System.Math.Min(column, rows[row - 1].Count - 1)] : null,
                        row < rows.Count - 1 ? rows[row + 1][System.Math.Min(column, rows[row + 1].Count - 1)] : null,
                        column > 0 ? rows[row][column - 1] : null,
                        column < rows[row].Count - 1 ? rows[row][column + 1] : null);
                }
            }
        }

        private static void SetGrid(IList<GameUIButton> buttons, int columns, bool wrap)
        {
            int rows = (buttons.Count + columns - 1) / columns;
            GameUIButton At(int row, int column)
            {
                if (wrap)
                {
                    row = (row + rows) % rows;
                    column = (column + columns) % columns;
                }
                int index = row * columns + column;
                return row >= 0 && row < rows && column >= 0 && column < columns && index < buttons.Count ? buttons[index] : null;
            }
            GameUIButton Step(int row, int column, int rowStep, int columnStep)
            {
                for (int i = 1; i <= System.Math.Max(rows, columns); i++)
                {
                    GameUIButton found = At(row + rowStep * i, column + columnStep * i);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            for (int index = 0; index < buttons.Count; index++)
            {
                if (buttons[index] == null)
                {
                    continue;
                }
                int row = index / columns;
                int column = index % columns;
                Link(buttons[index], Step(row, column, -1, 0), Step(row, column, 1, 0), Step(row, column, 0, -1), Step(row, column, 0, 1));
            }
        }

        private static void Link(GameUIButton button, GameUIButton up, GameUIButton down, GameUIButton left, GameUIButton right)
        {
            button.Button.navigation = new Navigation
            {
                mode = Navigation.Mode.Explicit,
                selectOnUp = up?.GetSelectable(),
                selectOnDown = down?.GetSelectable(),
                selectOnLeft = left?.GetSelectable(),
                selectOnRight = right?.GetSelectable(),
            };
        }
    }
}
