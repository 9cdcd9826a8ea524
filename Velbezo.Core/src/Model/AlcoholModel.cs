/*
 * Represents one drink as a bindable view model, built either from an AlcoholEntity or as a bare
 * item flagged by IsAddButton. The entity constructor copies the type, strength, name and icon,
 * gives the model a fresh Guid and formats the strength for display. SetAlcoholAmount then fills
 * in a default serving from AlcoholType and the unit setting in SettingsService. It stores a
 * display text plus the same amount in millilitres, centilitres and two kinds of ounce. Icon,
 * AmountText, ContentText and DateText raise change notifications through SetProperty, while the
 * other properties are plain and notify nothing.
 */
using System;
using Velbezo.Data.Entity;
using Velbezo.Data.Enums;
using Velbezo.Core.Service;
using MvvmCross.ViewModels;
using Velbezo.Data;

namespace Velbezo.Core.Model
{
    public class AlcoholModel : MvxViewModel
    {
        string _icon;
        string _amountText;
        string _contentText;
        string _dateText;

        public Guid Id { get; set; }
        public Guid AlcoholTypeId { get; set; }
        public DateTime Date { get; set; }
        public double AmountInMl { get; set; }
        public double AmountInCl { get; set; }
        public double AmountInOzUk { get; set; }
        public double AmountInOzUs { get; set; }
        public double AlcoholContent { get; set; }
        public string Name { get; set; }
        public bool IsAddButton { get; set; }
        public AlcoholType AlcoholType { get; set; }

        /// <summary>
        /// Needs a non-null entity. Id comes from Guid.NewGuid rather than from the entity, so two
        /// models built from the same entity get different ids. The amount fields stay at zero
        /// until SetAlcoholAmount runs.
        /// </summary>
        public AlcoholModel(AlcoholEntity alcohol, bool isAddButton = false)
        {
            IsAddButton = isAddButton;

            Id = Guid.NewGuid();
            AlcoholTypeId = alcohol.AlcoholTypeId;
            AlcoholContent = alcohol.AlcoholContent;
            // string.Format uses the current culture, so 4.5 may come out as "4,5 %"; the Replace
            // turns that into "4.5 %".
            ContentText = string.Format("{0} %", AlcoholContent).Replace(",", ".");
            Name = alcohol.Name;
            Icon = alcohol.Icon;
            AlcoholType = alcohol.AlcoholType;
        }

        /// <summary>
        /// Sets nothing but IsAddButton; AlcoholType keeps its enum default and all strings stay
        /// null.
        /// </summary>
        public AlcoholModel(bool isAddButton = false)
        {
            IsAddButton = isAddButton;
        }

        public AlcoholModel()
        {

        }

        /// <summary>
        /// Relies on AlcoholType being set first and reads SettingsService.AlcoholUnit at call
        /// time, so the values follow a later unit change only if this is called again. AmountInMl
        /// is assigned before the three conversions because they are derived from it; for Beer
        /// under the final branch it is 500, and Cl, OzUs and OzUk are computed from that 500.
        /// </summary>
        public void SetAlcoholAmount()
        {
            AmountText = GetDefaultAmountText(AlcoholType);
            AmountInMl = GetDefaultAmount(AlcoholType);
            AmountInCl = Common.ConvertMlToCl(AmountInMl);
            AmountInOzUs = Common.ConvertMlToOzUs(AmountInMl);
            AmountInOzUk = Common.ConvertMlToOzUk(AmountInMl);
        }

        /// <summary>
        /// The result is in millilitres, since it goes into AmountInMl. Any AlcoholUnit other than
        /// ImperialUs, ImperialUk and Centiliter falls to the last branch, whose numbers match the
        /// millilitre texts in GetDefaultAmountText.
        /// </summary>
        protected int GetDefaultAmount(AlcoholType alcoholType)
        {
            if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs)
            {
                if (alcoholType == AlcoholType.Beer) return 414;
                else if (alcoholType == AlcoholType.Wine) return 60;
                else if (alcoholType == AlcoholType.StrongAlcohol) return 148;
            }
            else if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk)
            {
                if (alcoholType == AlcoholType.Beer) return 398;
                else if (alcoholType == AlcoholType.Wine) return 57;
                else if (alcoholType == AlcoholType.StrongAlcohol) return 142;
            }
            else if (SettingsService.AlcoholUnit == AlcoholUnit.Centiliter)
            {
                if (alcoholType == AlcoholType.Beer) return 410;
                else if (alcoholType == AlcoholType.Wine) return 30;
                else if (alcoholType == AlcoholType.StrongAlcohol) return 130;
            }
            else
            {
                if (alcoholType == AlcoholType.Beer) return 500;
                else if (alcoholType == AlcoholType.Wine) return 30;
                else if (alcoholType == AlcoholType.StrongAlcohol) return 200;
            }

            // Reached only for a type that is not Beer, Wine or StrongAlcohol.
            return 0;
        }

        /// <summary>
        /// Uses the same unit and type tests as GetDefaultAmount, but ImperialUs and ImperialUk
        /// share one set of ounce strings even though their millilitre amounts differ. A type that
        /// matches no branch gets no text.
        /// </summary>
        protected string GetDefaultAmountText(AlcoholType alcoholType)
        {
            if (SettingsService.AlcoholUnit == AlcoholUnit.ImperialUs || SettingsService.AlcoholUnit == AlcoholUnit.ImperialUk)
            {
                if (alcoholType == AlcoholType.Beer) return "14.0 oz";
                else if (alcoholType == AlcoholType.Wine) return "2 oz";
                else if (alcoholType == AlcoholType.StrongAlcohol) return "5 oz";
            }
            else if (SettingsService.AlcoholUnit == AlcoholUnit.Centiliter)
            {
                if (alcoholType == AlcoholType.Beer) return "41 cl";
                else if (alcoholType == AlcoholType.Wine) return "3 cl";
                else if (alcoholType == AlcoholType.StrongAlcohol) return "13 cl";
            }
            else
            {
                if (alcoholType == AlcoholType.Beer) return "500 ml";
                else if (alcoholType == AlcoholType.Wine) return "30 ml";
                else if (alcoholType == AlcoholType.StrongAlcohol) return "200 ml";
            }

            return string.Empty;
        }

        /// <summary>
        /// Picture
        /// </summary>
        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// Set alcohol amount
        /// </summary>
        public string AmountText
        {
            get => _amountText;
            set => SetProperty(ref _amountText, value);
        }

        /// <summary>
        /// Alcohol content
        /// </summary>
        public string ContentText
        {
            get { return _contentText; }
            set { SetProperty(ref _contentText, value); }
        }

        /// <summary>
        /// Date text
        /// </summary>
        public string DateText
        {
            get => _dateText;
            set => SetProperty(ref _dateText, value);
        }
    }
}
