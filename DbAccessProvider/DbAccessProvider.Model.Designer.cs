using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace DbAccessProvider
{
    #region Contexts
    #endregion
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ixnoriaModel", Name="Heights")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Heights : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Heights object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="i80_85">Initial value of the I80_85 property.</param>
        /// <param name="i86_90">Initial value of the I86_90 property.</param>
        /// <param name="i91_95">Initial value of the I91_95 property.</param>
        /// <param name="i96_100">Initial value of the I96_100 property.</param>
        /// <param name="i101_105">Initial value of the I101_105 property.</param>
        /// <param name="i106_110">Initial value of the I106_110 property.</param>
        /// <param name="i111_115">Initial value of the I111_115 property.</param>
        /// <param name="i116_120">Initial value of the I116_120 property.</param>
        /// <param name="i121_125">Initial value of the I121_125 property.</param>
        /// <param name="i126_130">Initial value of the I126_130 property.</param>
        /// <param name="i131_135">Initial value of the I131_135 property.</param>
        /// <param name="i136_140">Initial value of the I136_140 property.</param>
        /// <param name="i141_145">Initial value of the I141_145 property.</param>
        /// <param name="i146_150">Initial value of the I146_150 property.</param>
        /// <param name="i151_155">Initial value of the I151_155 property.</param>
        /// <param name="i156_160">Initial value of the I156_160 property.</param>
        /// <param name="i161_165">Initial value of the I161_165 property.</param>
        /// <param name="i166_170">Initial value of the I166_170 property.</param>
        /// <param name="i171_175">Initial value of the I171_175 property.</param>
        /// <param name="i176_180">Initial value of the I176_180 property.</param>
        /// <param name="i181_185">Initial value of the I181_185 property.</param>
        /// <param name="i186_190">Initial value of the I186_190 property.</param>
        /// <param name="i191_195">Initial value of the I191_195 property.</param>
        /// <param name="i196_200">Initial value of the I196_200 property.</param>
        /// <param name="i201_205">Initial value of the I201_205 property.</param>
        /// <param name="i206_210">Initial value of the I206_210 property.</param>
        /// <param name="i211_215">Initial value of the I211_215 property.</param>
        /// <param name="o80_85">Initial value of the O80_85 property.</param>
        /// <param name="o86_90">Initial value of the O86_90 property.</param>
        /// <param name="o91_95">Initial value of the O91_95 property.</param>
        /// <param name="o96_100">Initial value of the O96_100 property.</param>
        /// <param name="o101_105">Initial value of the O101_105 property.</param>
        /// <param name="o106_110">Initial value of the O106_110 property.</param>
        /// <param name="o111_115">Initial value of the O111_115 property.</param>
        /// <param name="o116_120">Initial value of the O116_120 property.</param>
        /// <param name="o121_125">Initial value of the O121_125 property.</param>
        /// <param name="o126_130">Initial value of the O126_130 property.</param>
        /// <param name="o131_135">Initial value of the O131_135 property.</param>
        /// <param name="o136_140">Initial value of the O136_140 property.</param>
        /// <param name="o141_145">Initial value of the O141_145 property.</param>
        /// <param name="o146_150">Initial value of the O146_150 property.</param>
        /// <param name="o151_155">Initial value of the O151_155 property.</param>
        /// <param name="o156_160">Initial value of the O156_160 property.</param>
        /// <param name="o161_165">Initial value of the O161_165 property.</param>
        /// <param name="o166_170">Initial value of the O166_170 property.</param>
        /// <param name="o171_175">Initial value of the O171_175 property.</param>
        /// <param name="o176_180">Initial value of the O176_180 property.</param>
        /// <param name="o181_185">Initial value of the O181_185 property.</param>
        /// <param name="o186_190">Initial value of the O186_190 property.</param>
        /// <param name="o191_195">Initial value of the O191_195 property.</param>
        /// <param name="o196_200">Initial value of the O196_200 property.</param>
        /// <param name="o201_205">Initial value of the O201_205 property.</param>
        /// <param name="o206_210">Initial value of the O206_210 property.</param>
        /// <param name="o211_215">Initial value of the O211_215 property.</param>
        public static Heights CreateHeights(global::System.Int32 id, global::System.Int32 i80_85, global::System.Int32 i86_90, global::System.Int32 i91_95, global::System.Int32 i96_100, global::System.Int32 i101_105, global::System.Int32 i106_110, global::System.Int32 i111_115, global::System.Int32 i116_120, global::System.Int32 i121_125, global::System.Int32 i126_130, global::System.Int32 i131_135, global::System.Int32 i136_140, global::System.Int32 i141_145, global::System.Int32 i146_150, global::System.Int32 i151_155, global::System.Int32 i156_160, global::System.Int32 i161_165, global::System.Int32 i166_170, global::System.Int32 i171_175, global::System.Int32 i176_180, global::System.Int32 i181_185, global::System.Int32 i186_190, global::System.Int32 i191_195, global::System.Int32 i196_200, global::System.Int32 i201_205, global::System.Int32 i206_210, global::System.Int32 i211_215, global::System.Int32 o80_85, global::System.Int32 o86_90, global::System.Int32 o91_95, global::System.Int32 o96_100, global::System.Int32 o101_105, global::System.Int32 o106_110, global::System.Int32 o111_115, global::System.Int32 o116_120, global::System.Int32 o121_125, global::System.Int32 o126_130, global::System.Int32 o131_135, global::System.Int32 o136_140, global::System.Int32 o141_145, global::System.Int32 o146_150, global::System.Int32 o151_155, global::System.Int32 o156_160, global::System.Int32 o161_165, global::System.Int32 o166_170, global::System.Int32 o171_175, global::System.Int32 o176_180, global::System.Int32 o181_185, global::System.Int32 o186_190, global::System.Int32 o191_195, global::System.Int32 o196_200, global::System.Int32 o201_205, global::System.Int32 o206_210, global::System.Int32 o211_215)
        {
            Heights heights = new Heights();
            heights.Id = id;
            heights.I80_85 = i80_85;
            heights.I86_90 = i86_90;
            heights.I91_95 = i91_95;
            heights.I96_100 = i96_100;
            heights.I101_105 = i101_105;
            heights.I106_110 = i106_110;
            heights.I111_115 = i111_115;
            heights.I116_120 = i116_120;
            heights.I121_125 = i121_125;
            heights.I126_130 = i126_130;
            heights.I131_135 = i131_135;
            heights.I136_140 = i136_140;
            heights.I141_145 = i141_145;
            heights.I146_150 = i146_150;
            heights.I151_155 = i151_155;
            heights.I156_160 = i156_160;
            heights.I161_165 = i161_165;
            heights.I166_170 = i166_170;
            heights.I171_175 = i171_175;
            heights.I176_180 = i176_180;
            heights.I181_185 = i181_185;
            heights.I186_190 = i186_190;
            heights.I191_195 = i191_195;
            heights.I196_200 = i196_200;
            heights.I201_205 = i201_205;
            heights.I206_210 = i206_210;
            heights.I211_215 = i211_215;
            heights.O80_85 = o80_85;
            heights.O86_90 = o86_90;
            heights.O91_95 = o91_95;
            heights.O96_100 = o96_100;
            heights.O101_105 = o101_105;
            heights.O106_110 = o106_110;
            heights.O111_115 = o111_115;
            heights.O116_120 = o116_120;
            heights.O121_125 = o121_125;
            heights.O126_130 = o126_130;
            heights.O131_135 = o131_135;
            heights.O136_140 = o136_140;
            heights.O141_145 = o141_145;
            heights.O146_150 = o146_150;
            heights.O151_155 = o151_155;
            heights.O156_160 = o156_160;
            heights.O161_165 = o161_165;
            heights.O166_170 = o166_170;
            heights.O171_175 = o171_175;
            heights.O176_180 = o176_180;
            heights.O181_185 = o181_185;
            heights.O186_190 = o186_190;
            heights.O191_195 = o191_195;
            heights.O196_200 = o196_200;
            heights.O201_205 = o201_205;
            heights.O206_210 = o206_210;
            heights.O211_215 = o211_215;
            return heights;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private global::System.Int32 _Id;
        partial void OnIdChanging(global::System.Int32 value);
        partial void OnIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I80_85
        {
            get
            {
                return _I80_85;
            }
            set
            {
                OnI80_85Changing(value);
                ReportPropertyChanging("I80_85");
                _I80_85 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I80_85");
                OnI80_85Changed();
            }
        }
        private global::System.Int32 _I80_85;
        partial void OnI80_85Changing(global::System.Int32 value);
        partial void OnI80_85Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I86_90
        {
            get
            {
                return _I86_90;
            }
            set
            {
                OnI86_90Changing(value);
                ReportPropertyChanging("I86_90");
                _I86_90 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I86_90");
                OnI86_90Changed();
            }
        }
        private global::System.Int32 _I86_90;
        partial void OnI86_90Changing(global::System.Int32 value);
        partial void OnI86_90Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I91_95
        {
            get
            {
                return _I91_95;
            }
            set
            {
                OnI91_95Changing(value);
                ReportPropertyChanging("I91_95");
                _I91_95 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I91_95");
                OnI91_95Changed();
            }
        }
        private global::System.Int32 _I91_95;
        partial void OnI91_95Changing(global::System.Int32 value);
        partial void OnI91_95Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I96_100
        {
            get
            {
                return _I96_100;
            }
            set
            {
                OnI96_100Changing(value);
                ReportPropertyChanging("I96_100");
                _I96_100 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I96_100");
                OnI96_100Changed();
            }
        }
        private global::System.Int32 _I96_100;
        partial void OnI96_100Changing(global::System.Int32 value);
        partial void OnI96_100Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I101_105
        {
            get
            {
                return _I101_105;
            }
            set
            {
                OnI101_105Changing(value);
                ReportPropertyChanging("I101_105");
                _I101_105 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I101_105");
                OnI101_105Changed();
            }
        }
        private global::System.Int32 _I101_105;
        partial void OnI101_105Changing(global::System.Int32 value);
        partial void OnI101_105Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I106_110
        {
            get
            {
                return _I106_110;
            }
            set
            {
                OnI106_110Changing(value);
                ReportPropertyChanging("I106_110");
                _I106_110 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I106_110");
                OnI106_110Changed();
            }
        }
        private global::System.Int32 _I106_110;
        partial void OnI106_110Changing(global::System.Int32 value);
        partial void OnI106_110Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I111_115
        {
            get
            {
                return _I111_115;
            }
            set
            {
                OnI111_115Changing(value);
                ReportPropertyChanging("I111_115");
                _I111_115 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I111_115");
                OnI111_115Changed();
            }
        }
        private global::System.Int32 _I111_115;
        partial void OnI111_115Changing(global::System.Int32 value);
        partial void OnI111_115Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I116_120
        {
            get
            {
                return _I116_120;
            }
            set
            {
                OnI116_120Changing(value);
                ReportPropertyChanging("I116_120");
                _I116_120 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I116_120");
                OnI116_120Changed();
            }
        }
        private global::System.Int32 _I116_120;
        partial void OnI116_120Changing(global::System.Int32 value);
        partial void OnI116_120Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I121_125
        {
            get
            {
                return _I121_125;
            }
            set
            {
                OnI121_125Changing(value);
                ReportPropertyChanging("I121_125");
                _I121_125 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I121_125");
                OnI121_125Changed();
            }
        }
        private global::System.Int32 _I121_125;
        partial void OnI121_125Changing(global::System.Int32 value);
        partial void OnI121_125Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I126_130
        {
            get
            {
                return _I126_130;
            }
            set
            {
                OnI126_130Changing(value);
                ReportPropertyChanging("I126_130");
                _I126_130 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I126_130");
                OnI126_130Changed();
            }
        }
        private global::System.Int32 _I126_130;
        partial void OnI126_130Changing(global::System.Int32 value);
        partial void OnI126_130Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I131_135
        {
            get
            {
                return _I131_135;
            }
            set
            {
                OnI131_135Changing(value);
                ReportPropertyChanging("I131_135");
                _I131_135 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I131_135");
                OnI131_135Changed();
            }
        }
        private global::System.Int32 _I131_135;
        partial void OnI131_135Changing(global::System.Int32 value);
        partial void OnI131_135Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I136_140
        {
            get
            {
                return _I136_140;
            }
            set
            {
                OnI136_140Changing(value);
                ReportPropertyChanging("I136_140");
                _I136_140 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I136_140");
                OnI136_140Changed();
            }
        }
        private global::System.Int32 _I136_140;
        partial void OnI136_140Changing(global::System.Int32 value);
        partial void OnI136_140Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I141_145
        {
            get
            {
                return _I141_145;
            }
            set
            {
                OnI141_145Changing(value);
                ReportPropertyChanging("I141_145");
                _I141_145 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I141_145");
                OnI141_145Changed();
            }
        }
        private global::System.Int32 _I141_145;
        partial void OnI141_145Changing(global::System.Int32 value);
        partial void OnI141_145Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I146_150
        {
            get
            {
                return _I146_150;
            }
            set
            {
                OnI146_150Changing(value);
                ReportPropertyChanging("I146_150");
                _I146_150 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I146_150");
                OnI146_150Changed();
            }
        }
        private global::System.Int32 _I146_150;
        partial void OnI146_150Changing(global::System.Int32 value);
        partial void OnI146_150Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I151_155
        {
            get
            {
                return _I151_155;
            }
            set
            {
                OnI151_155Changing(value);
                ReportPropertyChanging("I151_155");
                _I151_155 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I151_155");
                OnI151_155Changed();
            }
        }
        private global::System.Int32 _I151_155;
        partial void OnI151_155Changing(global::System.Int32 value);
        partial void OnI151_155Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I156_160
        {
            get
            {
                return _I156_160;
            }
            set
            {
                OnI156_160Changing(value);
                ReportPropertyChanging("I156_160");
                _I156_160 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I156_160");
                OnI156_160Changed();
            }
        }
        private global::System.Int32 _I156_160;
        partial void OnI156_160Changing(global::System.Int32 value);
        partial void OnI156_160Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I161_165
        {
            get
            {
                return _I161_165;
            }
            set
            {
                OnI161_165Changing(value);
                ReportPropertyChanging("I161_165");
                _I161_165 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I161_165");
                OnI161_165Changed();
            }
        }
        private global::System.Int32 _I161_165;
        partial void OnI161_165Changing(global::System.Int32 value);
        partial void OnI161_165Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I166_170
        {
            get
            {
                return _I166_170;
            }
            set
            {
                OnI166_170Changing(value);
                ReportPropertyChanging("I166_170");
                _I166_170 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I166_170");
                OnI166_170Changed();
            }
        }
        private global::System.Int32 _I166_170;
        partial void OnI166_170Changing(global::System.Int32 value);
        partial void OnI166_170Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I171_175
        {
            get
            {
                return _I171_175;
            }
            set
            {
                OnI171_175Changing(value);
                ReportPropertyChanging("I171_175");
                _I171_175 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I171_175");
                OnI171_175Changed();
            }
        }
        private global::System.Int32 _I171_175;
        partial void OnI171_175Changing(global::System.Int32 value);
        partial void OnI171_175Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I176_180
        {
            get
            {
                return _I176_180;
            }
            set
            {
                OnI176_180Changing(value);
                ReportPropertyChanging("I176_180");
                _I176_180 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I176_180");
                OnI176_180Changed();
            }
        }
        private global::System.Int32 _I176_180;
        partial void OnI176_180Changing(global::System.Int32 value);
        partial void OnI176_180Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I181_185
        {
            get
            {
                return _I181_185;
            }
            set
            {
                OnI181_185Changing(value);
                ReportPropertyChanging("I181_185");
                _I181_185 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I181_185");
                OnI181_185Changed();
            }
        }
        private global::System.Int32 _I181_185;
        partial void OnI181_185Changing(global::System.Int32 value);
        partial void OnI181_185Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I186_190
        {
            get
            {
                return _I186_190;
            }
            set
            {
                OnI186_190Changing(value);
                ReportPropertyChanging("I186_190");
                _I186_190 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I186_190");
                OnI186_190Changed();
            }
        }
        private global::System.Int32 _I186_190;
        partial void OnI186_190Changing(global::System.Int32 value);
        partial void OnI186_190Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I191_195
        {
            get
            {
                return _I191_195;
            }
            set
            {
                OnI191_195Changing(value);
                ReportPropertyChanging("I191_195");
                _I191_195 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I191_195");
                OnI191_195Changed();
            }
        }
        private global::System.Int32 _I191_195;
        partial void OnI191_195Changing(global::System.Int32 value);
        partial void OnI191_195Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I196_200
        {
            get
            {
                return _I196_200;
            }
            set
            {
                OnI196_200Changing(value);
                ReportPropertyChanging("I196_200");
                _I196_200 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I196_200");
                OnI196_200Changed();
            }
        }
        private global::System.Int32 _I196_200;
        partial void OnI196_200Changing(global::System.Int32 value);
        partial void OnI196_200Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I201_205
        {
            get
            {
                return _I201_205;
            }
            set
            {
                OnI201_205Changing(value);
                ReportPropertyChanging("I201_205");
                _I201_205 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I201_205");
                OnI201_205Changed();
            }
        }
        private global::System.Int32 _I201_205;
        partial void OnI201_205Changing(global::System.Int32 value);
        partial void OnI201_205Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I206_210
        {
            get
            {
                return _I206_210;
            }
            set
            {
                OnI206_210Changing(value);
                ReportPropertyChanging("I206_210");
                _I206_210 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I206_210");
                OnI206_210Changed();
            }
        }
        private global::System.Int32 _I206_210;
        partial void OnI206_210Changing(global::System.Int32 value);
        partial void OnI206_210Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 I211_215
        {
            get
            {
                return _I211_215;
            }
            set
            {
                OnI211_215Changing(value);
                ReportPropertyChanging("I211_215");
                _I211_215 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("I211_215");
                OnI211_215Changed();
            }
        }
        private global::System.Int32 _I211_215;
        partial void OnI211_215Changing(global::System.Int32 value);
        partial void OnI211_215Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O80_85
        {
            get
            {
                return _O80_85;
            }
            set
            {
                OnO80_85Changing(value);
                ReportPropertyChanging("O80_85");
                _O80_85 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O80_85");
                OnO80_85Changed();
            }
        }
        private global::System.Int32 _O80_85;
        partial void OnO80_85Changing(global::System.Int32 value);
        partial void OnO80_85Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O86_90
        {
            get
            {
                return _O86_90;
            }
            set
            {
                OnO86_90Changing(value);
                ReportPropertyChanging("O86_90");
                _O86_90 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O86_90");
                OnO86_90Changed();
            }
        }
        private global::System.Int32 _O86_90;
        partial void OnO86_90Changing(global::System.Int32 value);
        partial void OnO86_90Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O91_95
        {
            get
            {
                return _O91_95;
            }
            set
            {
                OnO91_95Changing(value);
                ReportPropertyChanging("O91_95");
                _O91_95 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O91_95");
                OnO91_95Changed();
            }
        }
        private global::System.Int32 _O91_95;
        partial void OnO91_95Changing(global::System.Int32 value);
        partial void OnO91_95Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O96_100
        {
            get
            {
                return _O96_100;
            }
            set
            {
                OnO96_100Changing(value);
                ReportPropertyChanging("O96_100");
                _O96_100 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O96_100");
                OnO96_100Changed();
            }
        }
        private global::System.Int32 _O96_100;
        partial void OnO96_100Changing(global::System.Int32 value);
        partial void OnO96_100Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O101_105
        {
            get
            {
                return _O101_105;
            }
            set
            {
                OnO101_105Changing(value);
                ReportPropertyChanging("O101_105");
                _O101_105 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O101_105");
                OnO101_105Changed();
            }
        }
        private global::System.Int32 _O101_105;
        partial void OnO101_105Changing(global::System.Int32 value);
        partial void OnO101_105Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O106_110
        {
            get
            {
                return _O106_110;
            }
            set
            {
                OnO106_110Changing(value);
                ReportPropertyChanging("O106_110");
                _O106_110 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O106_110");
                OnO106_110Changed();
            }
        }
        private global::System.Int32 _O106_110;
        partial void OnO106_110Changing(global::System.Int32 value);
        partial void OnO106_110Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O111_115
        {
            get
            {
                return _O111_115;
            }
            set
            {
                OnO111_115Changing(value);
                ReportPropertyChanging("O111_115");
                _O111_115 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O111_115");
                OnO111_115Changed();
            }
        }
        private global::System.Int32 _O111_115;
        partial void OnO111_115Changing(global::System.Int32 value);
        partial void OnO111_115Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O116_120
        {
            get
            {
                return _O116_120;
            }
            set
            {
                OnO116_120Changing(value);
                ReportPropertyChanging("O116_120");
                _O116_120 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O116_120");
                OnO116_120Changed();
            }
        }
        private global::System.Int32 _O116_120;
        partial void OnO116_120Changing(global::System.Int32 value);
        partial void OnO116_120Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O121_125
        {
            get
            {
                return _O121_125;
            }
            set
            {
                OnO121_125Changing(value);
                ReportPropertyChanging("O121_125");
                _O121_125 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O121_125");
                OnO121_125Changed();
            }
        }
        private global::System.Int32 _O121_125;
        partial void OnO121_125Changing(global::System.Int32 value);
        partial void OnO121_125Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O126_130
        {
            get
            {
                return _O126_130;
            }
            set
            {
                OnO126_130Changing(value);
                ReportPropertyChanging("O126_130");
                _O126_130 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O126_130");
                OnO126_130Changed();
            }
        }
        private global::System.Int32 _O126_130;
        partial void OnO126_130Changing(global::System.Int32 value);
        partial void OnO126_130Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O131_135
        {
            get
            {
                return _O131_135;
            }
            set
            {
                OnO131_135Changing(value);
                ReportPropertyChanging("O131_135");
                _O131_135 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O131_135");
                OnO131_135Changed();
            }
        }
        private global::System.Int32 _O131_135;
        partial void OnO131_135Changing(global::System.Int32 value);
        partial void OnO131_135Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O136_140
        {
            get
            {
                return _O136_140;
            }
            set
            {
                OnO136_140Changing(value);
                ReportPropertyChanging("O136_140");
                _O136_140 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O136_140");
                OnO136_140Changed();
            }
        }
        private global::System.Int32 _O136_140;
        partial void OnO136_140Changing(global::System.Int32 value);
        partial void OnO136_140Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O141_145
        {
            get
            {
                return _O141_145;
            }
            set
            {
                OnO141_145Changing(value);
                ReportPropertyChanging("O141_145");
                _O141_145 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O141_145");
                OnO141_145Changed();
            }
        }
        private global::System.Int32 _O141_145;
        partial void OnO141_145Changing(global::System.Int32 value);
        partial void OnO141_145Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O146_150
        {
            get
            {
                return _O146_150;
            }
            set
            {
                OnO146_150Changing(value);
                ReportPropertyChanging("O146_150");
                _O146_150 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O146_150");
                OnO146_150Changed();
            }
        }
        private global::System.Int32 _O146_150;
        partial void OnO146_150Changing(global::System.Int32 value);
        partial void OnO146_150Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O151_155
        {
            get
            {
                return _O151_155;
            }
            set
            {
                OnO151_155Changing(value);
                ReportPropertyChanging("O151_155");
                _O151_155 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O151_155");
                OnO151_155Changed();
            }
        }
        private global::System.Int32 _O151_155;
        partial void OnO151_155Changing(global::System.Int32 value);
        partial void OnO151_155Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O156_160
        {
            get
            {
                return _O156_160;
            }
            set
            {
                OnO156_160Changing(value);
                ReportPropertyChanging("O156_160");
                _O156_160 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O156_160");
                OnO156_160Changed();
            }
        }
        private global::System.Int32 _O156_160;
        partial void OnO156_160Changing(global::System.Int32 value);
        partial void OnO156_160Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O161_165
        {
            get
            {
                return _O161_165;
            }
            set
            {
                OnO161_165Changing(value);
                ReportPropertyChanging("O161_165");
                _O161_165 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O161_165");
                OnO161_165Changed();
            }
        }
        private global::System.Int32 _O161_165;
        partial void OnO161_165Changing(global::System.Int32 value);
        partial void OnO161_165Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O166_170
        {
            get
            {
                return _O166_170;
            }
            set
            {
                OnO166_170Changing(value);
                ReportPropertyChanging("O166_170");
                _O166_170 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O166_170");
                OnO166_170Changed();
            }
        }
        private global::System.Int32 _O166_170;
        partial void OnO166_170Changing(global::System.Int32 value);
        partial void OnO166_170Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O171_175
        {
            get
            {
                return _O171_175;
            }
            set
            {
                OnO171_175Changing(value);
                ReportPropertyChanging("O171_175");
                _O171_175 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O171_175");
                OnO171_175Changed();
            }
        }
        private global::System.Int32 _O171_175;
        partial void OnO171_175Changing(global::System.Int32 value);
        partial void OnO171_175Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O176_180
        {
            get
            {
                return _O176_180;
            }
            set
            {
                OnO176_180Changing(value);
                ReportPropertyChanging("O176_180");
                _O176_180 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O176_180");
                OnO176_180Changed();
            }
        }
        private global::System.Int32 _O176_180;
        partial void OnO176_180Changing(global::System.Int32 value);
        partial void OnO176_180Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O181_185
        {
            get
            {
                return _O181_185;
            }
            set
            {
                OnO181_185Changing(value);
                ReportPropertyChanging("O181_185");
                _O181_185 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O181_185");
                OnO181_185Changed();
            }
        }
        private global::System.Int32 _O181_185;
        partial void OnO181_185Changing(global::System.Int32 value);
        partial void OnO181_185Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O186_190
        {
            get
            {
                return _O186_190;
            }
            set
            {
                OnO186_190Changing(value);
                ReportPropertyChanging("O186_190");
                _O186_190 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O186_190");
                OnO186_190Changed();
            }
        }
        private global::System.Int32 _O186_190;
        partial void OnO186_190Changing(global::System.Int32 value);
        partial void OnO186_190Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O191_195
        {
            get
            {
                return _O191_195;
            }
            set
            {
                OnO191_195Changing(value);
                ReportPropertyChanging("O191_195");
                _O191_195 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O191_195");
                OnO191_195Changed();
            }
        }
        private global::System.Int32 _O191_195;
        partial void OnO191_195Changing(global::System.Int32 value);
        partial void OnO191_195Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O196_200
        {
            get
            {
                return _O196_200;
            }
            set
            {
                OnO196_200Changing(value);
                ReportPropertyChanging("O196_200");
                _O196_200 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O196_200");
                OnO196_200Changed();
            }
        }
        private global::System.Int32 _O196_200;
        partial void OnO196_200Changing(global::System.Int32 value);
        partial void OnO196_200Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O201_205
        {
            get
            {
                return _O201_205;
            }
            set
            {
                OnO201_205Changing(value);
                ReportPropertyChanging("O201_205");
                _O201_205 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O201_205");
                OnO201_205Changed();
            }
        }
        private global::System.Int32 _O201_205;
        partial void OnO201_205Changing(global::System.Int32 value);
        partial void OnO201_205Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O206_210
        {
            get
            {
                return _O206_210;
            }
            set
            {
                OnO206_210Changing(value);
                ReportPropertyChanging("O206_210");
                _O206_210 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O206_210");
                OnO206_210Changed();
            }
        }
        private global::System.Int32 _O206_210;
        partial void OnO206_210Changing(global::System.Int32 value);
        partial void OnO206_210Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 O211_215
        {
            get
            {
                return _O211_215;
            }
            set
            {
                OnO211_215Changing(value);
                ReportPropertyChanging("O211_215");
                _O211_215 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("O211_215");
                OnO211_215Changed();
            }
        }
        private global::System.Int32 _O211_215;
        partial void OnO211_215Changing(global::System.Int32 value);
        partial void OnO211_215Changed();
    
        #endregion
    
    
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ixnoriaModel", "FK_Heights_Passage", "Passage")]
        public Passage Passage
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Passage>("ixnoriaModel.FK_Heights_Passage", "Passage").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Passage>("ixnoriaModel.FK_Heights_Passage", "Passage").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Passage> PassageReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Passage>("ixnoriaModel.FK_Heights_Passage", "Passage");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Passage>("ixnoriaModel.FK_Heights_Passage", "Passage", value);
                }
            }
        }
        #endregion
    }
    #endregion
    
}
