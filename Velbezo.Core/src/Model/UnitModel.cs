/*
 * Selectable unit options for settings lists. WeightUnitModel and HeightUnitModel add nothing but
 * constructors over the shared UnitModel fields. AlcoholUnitModel stands apart and carries an
 * AlcoholUnit instead. None of these classes raise change notifications, so setting IsSelected
 * after binding does not update a view by itself.
 */
using Velbezo.Data.Enums;

namespace Velbezo.Core.Model
{
    public class UnitModel
    {
        public Unit Unit { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }

    public class WeightUnitModel : UnitModel
    {
        public WeightUnitModel(string name, Unit unit, bool isSelected = false)
        {
            Name = name;
            Unit = unit;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Parameterless constructors leave Name null, IsSelected false and the unit at its enum
        /// default.
        /// </summary>
        public WeightUnitModel() { }
    }

    public class HeightUnitModel : UnitModel
    {
        public HeightUnitModel(string name, Unit unit, bool isSelected = false)
        {
            Name = name;
            Unit = unit;
            IsSelected = isSelected;
        }

        public HeightUnitModel() { }
    }

    public class AlcoholUnitModel
    {
        public AlcoholUnit AlcoholUnit { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }

        public AlcoholUnitModel(string name, AlcoholUnit alcoholUnit, bool isSelected = false)
        {
            Name = name;
            AlcoholUnit = alcoholUnit;
            IsSelected = isSelected;
        }

        public AlcoholUnitModel() { }
    }
}
