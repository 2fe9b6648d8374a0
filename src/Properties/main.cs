using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace DRAVOLIA.Vision.Vissig.Properties
{
    using Bitmap = System.Drawing.Bitmap;
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new System.Resources.ResourceManager("DRAVOLIA.Vision.Vissig.Properties.Resources", typeof(Resources).Assembly);

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }

            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap IconAdd_g_16 { get { return (Bitmap)ResourceManager.GetObject("IconAdd_g_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconAdd_g_20 { get { return (Bitmap)ResourceManager.GetObject("IconAdd_g_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconAdd_g_24 { get { return (Bitmap)ResourceManager.GetObject("IconAdd_g_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconAdd_g_32 { get { return (Bitmap)ResourceManager.GetObject("IconAdd_g_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBAL_Stageparameter_16 { get { return (Bitmap)ResourceManager.GetObject("IconBAL_Stageparameter_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBAL_Stageparameter_20 { get { return (Bitmap)ResourceManager.GetObject("IconBAL_Stageparameter_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBAL_Stageparameter_24 { get { return (Bitmap)ResourceManager.GetObject("IconBAL_Stageparameter_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBAL_Stageparameter_32 { get { return (Bitmap)ResourceManager.GetObject("IconBAL_Stageparameter_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus01_16 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus01_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus01_20 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus01_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus01_24 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus01_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus01_32 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus01_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus02_16 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus02_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus02_20 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus02_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus02_24 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus02_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus02_32 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus02_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus03_16 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus03_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus03_20 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus03_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus03_24 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus03_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconBearb_Modus03_32 { get { return (Bitmap)ResourceManager.GetObject("IconBearb_Modus03_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconDuplicate_16 { get { return (Bitmap)ResourceManager.GetObject("IconDuplicate_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconDuplicate_20 { get { return (Bitmap)ResourceManager.GetObject("IconDuplicate_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconDuplicate_24 { get { return (Bitmap)ResourceManager.GetObject("IconDuplicate_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconDuplicate_32 { get { return (Bitmap)ResourceManager.GetObject("IconDuplicate_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEdit_16 { get { return (Bitmap)ResourceManager.GetObject("IconEdit_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEdit_20 { get { return (Bitmap)ResourceManager.GetObject("IconEdit_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEdit_24 { get { return (Bitmap)ResourceManager.GetObject("IconEdit_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEdit_32 { get { return (Bitmap)ResourceManager.GetObject("IconEdit_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_IV_16 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_IV_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_IV_20 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_IV_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_IV_24 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_IV_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_IV_32 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_IV_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_OeV_16 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_OeV_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_OeV_20 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_OeV_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_OeV_24 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_OeV_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_OeV_32 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_OeV_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_Ped_16 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_Ped_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_Ped_20 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_Ped_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_Ped_24 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_Ped_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Anforderung_Ped_32 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Anforderung_Ped_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Detektoren_16 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Detektoren_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Detektoren_20 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Detektoren_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Detektoren_24 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Detektoren_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Detektoren_32 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Detektoren_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Meldepunktpaare_16 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Meldepunktpaare_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Meldepunktpaare_20 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Meldepunktpaare_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Meldepunktpaare_24 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Meldepunktpaare_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Meldepunktpaare_32 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Meldepunktpaare_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Stageparameter_16 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Stageparameter_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Stageparameter_20 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Stageparameter_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Stageparameter_24 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Stageparameter_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconEP_Stageparameter_32 { get { return (Bitmap)ResourceManager.GetObject("IconEP_Stageparameter_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasen_16 { get { return (Bitmap)ResourceManager.GetObject("IconPhasen_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasen_20 { get { return (Bitmap)ResourceManager.GetObject("IconPhasen_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasen_24 { get { return (Bitmap)ResourceManager.GetObject("IconPhasen_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasen_32 { get { return (Bitmap)ResourceManager.GetObject("IconPhasen_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenfolge_editieren_16 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenfolge_editieren_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenfolge_editieren_20 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenfolge_editieren_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenfolge_editieren_24 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenfolge_editieren_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenfolge_editieren_32 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenfolge_editieren_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergang_16 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergang_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergang_20 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergang_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergang_24 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergang_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergang_32 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergang_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergänge_16 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergänge_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergänge_20 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergänge_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergänge_24 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergänge_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenübergänge_32 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenübergänge_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenzuordnungen_16 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenzuordnungen_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenzuordnungen_20 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenzuordnungen_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenzuordnungen_24 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenzuordnungen_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconPhasenzuordnungen_32 { get { return (Bitmap)ResourceManager.GetObject("IconPhasenzuordnungen_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconQuit_16 { get { return (Bitmap)ResourceManager.GetObject("IconQuit_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconQuit_20 { get { return (Bitmap)ResourceManager.GetObject("IconQuit_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconQuit_24 { get { return (Bitmap)ResourceManager.GetObject("IconQuit_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconQuit_32 { get { return (Bitmap)ResourceManager.GetObject("IconQuit_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRedo_16 { get { return (Bitmap)ResourceManager.GetObject("IconRedo_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRedo_20 { get { return (Bitmap)ResourceManager.GetObject("IconRedo_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRedo_24 { get { return (Bitmap)ResourceManager.GetObject("IconRedo_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRedo_32 { get { return (Bitmap)ResourceManager.GetObject("IconRedo_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRemove_16 { get { return (Bitmap)ResourceManager.GetObject("IconRemove_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRemove_20 { get { return (Bitmap)ResourceManager.GetObject("IconRemove_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRemove_24 { get { return (Bitmap)ResourceManager.GetObject("IconRemove_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconRemove_32 { get { return (Bitmap)ResourceManager.GetObject("IconRemove_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSave_16 { get { return (Bitmap)ResourceManager.GetObject("IconSave_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSave_20 { get { return (Bitmap)ResourceManager.GetObject("IconSave_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSave_24 { get { return (Bitmap)ResourceManager.GetObject("IconSave_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSave_32 { get { return (Bitmap)ResourceManager.GetObject("IconSave_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalAnlage_16 { get { return (Bitmap)ResourceManager.GetObject("IconSignalAnlage_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalAnlage_20 { get { return (Bitmap)ResourceManager.GetObject("IconSignalAnlage_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalAnlage_24 { get { return (Bitmap)ResourceManager.GetObject("IconSignalAnlage_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalAnlage_32 { get { return (Bitmap)ResourceManager.GetObject("IconSignalAnlage_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppe_16 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppe_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppe_20 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppe_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppe_24 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppe_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppe_32 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppe_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppen_16 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppen_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppen_20 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppen_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppen_24 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppen_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalgruppen_32 { get { return (Bitmap)ResourceManager.GetObject("IconSignalgruppen_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalProgramm_16 { get { return (Bitmap)ResourceManager.GetObject("IconSignalProgramm_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalProgramm_20 { get { return (Bitmap)ResourceManager.GetObject("IconSignalProgramm_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalProgramm_24 { get { return (Bitmap)ResourceManager.GetObject("IconSignalProgramm_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignalProgramm_32 { get { return (Bitmap)ResourceManager.GetObject("IconSignalProgramm_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Gruppenbasiert_16 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Gruppenbasiert_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Gruppenbasiert_20 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Gruppenbasiert_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Gruppenbasiert_24 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Gruppenbasiert_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Gruppenbasiert_32 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Gruppenbasiert_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Phasenbasiert_16 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Phasenbasiert_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Phasenbasiert_20 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Phasenbasiert_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Phasenbasiert_24 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Phasenbasiert_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconSignPrg_Phasenbasiert_32 { get { return (Bitmap)ResourceManager.GetObject("IconSignPrg_Phasenbasiert_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconUndo_16 { get { return (Bitmap)ResourceManager.GetObject("IconUndo_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconUndo_20 { get { return (Bitmap)ResourceManager.GetObject("IconUndo_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconUndo_24 { get { return (Bitmap)ResourceManager.GetObject("IconUndo_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconUndo_32 { get { return (Bitmap)ResourceManager.GetObject("IconUndo_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewBack_16 { get { return (Bitmap)ResourceManager.GetObject("IconViewBack_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewBack_20 { get { return (Bitmap)ResourceManager.GetObject("IconViewBack_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewBack_24 { get { return (Bitmap)ResourceManager.GetObject("IconViewBack_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewBack_32 { get { return (Bitmap)ResourceManager.GetObject("IconViewBack_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewForward_16 { get { return (Bitmap)ResourceManager.GetObject("IconViewForward_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewForward_20 { get { return (Bitmap)ResourceManager.GetObject("IconViewForward_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewForward_24 { get { return (Bitmap)ResourceManager.GetObject("IconViewForward_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconViewForward_32 { get { return (Bitmap)ResourceManager.GetObject("IconViewForward_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenZ_Matrizen_16 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenZ_Matrizen_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenZ_Matrizen_20 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenZ_Matrizen_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenZ_Matrizen_24 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenZ_Matrizen_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenZ_Matrizen_32 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenZ_Matrizen_32", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenzeitenMatrix_16 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenzeitenMatrix_16", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenzeitenMatrix_20 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenzeitenMatrix_20", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenzeitenMatrix_24 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenzeitenMatrix_24", resourceCulture); } }

        internal static System.Drawing.Bitmap IconZwischenzeitenMatrix_32 { get { return (Bitmap)ResourceManager.GetObject("IconZwischenzeitenMatrix_32", resourceCulture); } }

        internal static System.Drawing.Bitmap VISSIG_Desktop_Icon_rot_16 { get { return (Bitmap)ResourceManager.GetObject("VISSIG_Desktop_Icon_rot_16", resourceCulture); } }

        internal static System.Drawing.Icon VISSIG_Desktop_Icon_rot_161 { get { return (System.Drawing.Icon)ResourceManager.GetObject("VISSIG_Desktop_Icon_rot_161", resourceCulture); } }

        internal static System.Drawing.Bitmap VISSIG_Desktop_Icon_rot_32 { get { return (Bitmap)ResourceManager.GetObject("VISSIG_Desktop_Icon_rot_32", resourceCulture); } }

        internal static System.Drawing.Icon VISSIG_Desktop_Icon_rot_321 { get { return (System.Drawing.Icon)ResourceManager.GetObject("VISSIG_Desktop_Icon_rot_321", resourceCulture); } }
    }
}

namespace DRAVOLIA.Vision.Vissig
{
    #region Events

    public delegate void CommandEventHandler(object sender, CommandEventArgs commandEventArgs);

    [Flags()]
    public enum CrosswalkType
    {
        TriangleIslandInnerToOuter = 1,
        InLinkInnerToOuter = 2,
        PuTIslandInnerToOuter = 4,
        OutLinkInnerToOuter = 8,
        TriangleIslandOuterToInner = 16,
        InLinkOuterToInner = 32,
        PuTIslandOuterToInner = 64,
        OutLinkOuterToInner = 128,
        TriangleIsland = 17,
        InLink = 34,
        PuTIsland = 68,
        OutLink = 136,
        All = 255
    }

    public delegate void CreateDailySignalProgramItemEventHandler(object sender, CreateDailySignalProgramItemEventArgs args);

    internal delegate void CreateInterstageEventHandler(object sender, CreateInterstageEventArgs e);

    public delegate void DailySignalProgramItemEventHandler(object sender, DailySignalProgramItemRowEventArgs args);

    public delegate void DailySignalProgramItemTimeValidatingEventHandler(object sender, DailySignalProgramItemTimeValidatingEventArgs args);
    #endregion
}
