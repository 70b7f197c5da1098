/*
 * Describes one configuration option with an extra extended group on top of what the base
 * definition holds. The three constructors chain toward the fullest one. The shortest fixes
 * readOnly to false, and the next adds null valid values and an empty filter string. The fullest
 * passes every argument except the extended group to the base, with a trailing null, then stores
 * the group.
 */
using BxLib;
using static TxDataSets.TxDataSet;
using TxLocalization;
using ValmeTor.Engines.ConfigurationManagement;
using BxLibCore;
using ValmeTor.BusinessServiceFramework;

namespace ValmeTor.Engines.ConfigurationManagement
{
    public class BxConfOptionDef : TxConfigurationOptionDef
    {
        /// <summary>
        /// Set only in the fullest constructor and exposed read-only through ExtendedGroup.
        /// </summary>
        private BxConfExtGroupEnum myExtendedGroup;
        public BxConfExtGroupEnum ExtendedGroup
        {
            get { return this.myExtendedGroup; }
        }

        public BxConfOptionDef(
            BxConfExtGroupEnum extendedGroup,
            TxConfigurationGroupEnum group,
            string code,
            string name,
            string description,
            VVConfigurationValueTypesEnum valType,
            object defaultValue,
            bool encoded,
            bool isCultureDependent,
            bool readOnly)
            : this(extendedGroup, group, code, name, description, valType, defaultValue,encoded, isCultureDependent, readOnly, null, "")
        { 
        }

        /// <summary>
        /// Goes through the ten-argument constructor, which then reaches the fullest one.
        /// </summary>
        public BxConfOptionDef(
            BxConfExtGroupEnum extendedGroup,
            TxConfigurationGroupEnum group,
            string code,
            string name,
            string description,
            VVConfigurationValueTypesEnum valType,
            object defaultValue,
            bool encoded,
            bool isCultureDependent)
            :this (extendedGroup, group, code, name, description, valType, defaultValue, encoded, isCultureDependent, false) 
        {
        }
        public BxConfOptionDef(
            BxConfExtGroupEnum extendedGroup,
            TxConfigurationGroupEnum group,
            string code,
            string name,
            string description,
            VVConfigurationValueTypesEnum valType,
            object defaultValue,
            bool encoded,
            bool isCultureDependent,
            bool readOnly,
            BxValidValues validValues,
            string filterString = "")
            : base (group, code, name, description, valType, defaultValue, encoded, isCultureDependent, readOnly, validValues, filterString, null)
        {
            // Stored after the base constructor has run, so the base constructor can't see it.
            this.myExtendedGroup = extendedGroup;
        }
    }
    }
