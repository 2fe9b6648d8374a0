/*
 * Shows the signal control's daily signal program lists in an editable grid and turns each grid
 * edit into a command on the shared command processor. Initialize sets up the Notes column and
 * wires every grid event once. After that, EnterView and LeaveView fill and empty the grid on each
 * visit. Create, change, copy and remove go through command objects, then raise the matching item
 * event so other views can react. The grid rows hold the list object itself and show its id, name
 * and notes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
  [ RequiredPackage( PackageType.Full | PackageType.Epics ) ]
  public class DailySignalProgramListView : CommonView
  {
    /// <summary>
    /// The constructor must run InitializeComponent first, because it creates the grid that the
    /// next line sets.
    /// </summary>
    public DailySignalProgramListView()
    {
      InitializeComponent();
      dataGridView_.ErrorMessage = "The id should be unique for signal programs and daily signal program lists.";
    }

    public override void Initialize( SignalControl signalControl, Configuration configuration, 
      UserConfiguration userConfiguration, CommandProcessor commandProcessor )
    {
      base.Initialize( signalControl, configuration, userConfiguration, commandProcessor );
      // The row header width is 41 at base size, scaled by the user's configuration so it fits
      // other display scalings.
      dataGridView_.RowHeadersWidth = userConfiguration.GetScaledWidth( 41f );
      InitializeDataGrid();
    }

    public override void EnterView( int id )
    {
      base.EnterView( id );
      // The grid is rebuilt from SignalControl on each entry, so changes made in other views show
      // up here.
      FillDataGrid();
      // Zero means no earlier selection was stored.
      if ( lastSelectedObject_ != 0 )
      {
        dataGridView_.SelectRowForObject( lastSelectedObject_ );
      }
    }

    public override void LeaveView( bool saveConfiguration )
    {
      base.LeaveView( saveConfiguration );
      if ( ( dataGridView_.SelectedRows != null ) && ( 0 < dataGridView_.SelectedRows.Count ) )
      {
        // Cell 1 holds the id, so the cast to int depends on the column order set in FillDataGrid.
        lastSelectedObject_ = (int) dataGridView_.SelectedRows[ 0 ].Cells[ 1 ].Value;
      }
      dataGridView_.BeginUpdate();
      // The rows are dropped while the view is hidden. EnterView rebuilds them.
      dataGridView_.Data.Clear();
      dataGridView_.EndUpdate();
    }

    public override ICollection<ToolStripItem> GetAdditionalToolbarItems()
    {
      return dataGridView_.GetAdditionalToolbarItems();
    }

    public override void TranslateView()
    {
      base.TranslateView();
      dataGridView_.Translate();
    }

    private void FillDataGrid()
    {
      dataGridView_.BeginUpdate();
      dataGridView_.Data.Clear();
      foreach ( DailySignalProgramList dailySignalProgramList in SignalControl.DailySignalProgramLists )
      {
        // The cell order is object, id, name and notes. Other handlers read cell 1 as the id and
        // write cell 3 as the notes.
        dataGridView_.Data.Rows.Add( new object[] { dailySignalProgramList, dailySignalProgramList.Id, 
          dailySignalProgramList.Name, dailySignalProgramList.Notes } );
      }
      dataGridView_.EndUpdate();
    }

    private void InitializeDataGrid()
    {
      dataGridView_.BeginUpdate();
      dataGridView_.AllowCreatingObjects = true;
      dataGridView_.AddColumn( "notes", "Notes", Translate( "Notes" ), 40f, typeof( string ), true );
      // These handlers are attached once here, so calling Initialize twice would attach each of
      // them twice.
      dataGridView_.CreatingObject += new CreateObjectEventHandler<DailySignalProgramList>( dataGridView_CreatingObject );
      dataGridView_.ObjectCreated += new ObjectEventHandler<DailySignalProgramList>( dataGridView_ObjectCreated ); 
      dataGridView_.ObjectHasChanged += new ObjectEventHandler<DailySignalProgramList>( dataGridView_ObjectHasChanged );
      dataGridView_.ObjectRemoved += new ObjectEventHandler<DailySignalProgramList>( dataGridView_ObjectRemoved );
      dataGridView_.ValidatingObjectId += new ObjectIdValidatingEventHandler<DailySignalProgramList>( 
        dataGridView_ValidatingObjectId );      
      dataGridView_.CreatingOrCopyingObject += new CreatingOrCopyingObjectEventHandler( 
        dataGridView_CreatingOrCopyingObject );
      dataGridView_.ObjectCopied += new CopyObjectEventHandler<DailySignalProgramList>( dataGridView_ObjectCopied );
      dataGridView_.GotoObject += new ObjectEventHandler<DailySignalProgramList>( dataGridView_GotoObject );
      dataGridView_.EndUpdate();
    }

    private void dataGridView_CreatingObject( object sender, CreateObjectEventArgs<DailySignalProgramList> e, int id )
    {
      // For example, id 5 gives the translated "Daily signal program list" followed by " 5".
      String name = Translate( "Daily signal program list" ) + " " + id.ToString();
      AddDailySignalProgramListCommand command =
        new AddDailySignalProgramListCommand( SignalControl, Configuration, id, name );
      CommandProcessor.AddCommand( this, command );
      // The list is read back from SignalControl right after the command is added, so this relies
      // on AddCommand having applied it.
      DailySignalProgramList dailySignalProgramList = SignalControl.GetDailySignalProgramList( id );
      e.Object = dailySignalProgramList;
    }

    void dataGridView_ObjectCreated( object sender, ObjectRowEventArgs< DailySignalProgramList > e )
    {
      DataGridViewRow row = dataGridView_.Rows[ e.RowIndex ];
      DailySignalProgramList dailySignalProgramList = e.Object;
      // The grid's own row has no notes yet, so they are copied in from the new object.
      row.Cells[ 3 ].Value = dailySignalProgramList.Notes;
      OnItemAdded( new ItemEventArgs( e.Object ) );
    }

    void dataGridView_ObjectHasChanged( object sender, ObjectRowEventArgs<DailySignalProgramList> e )
    {
      DataGridViewRow row = dataGridView_.Rows[ e.RowIndex ];
      int id = GetId( row );
      String name = GetName( row );
      // The old id from the object and the new id from the row are both passed, so the command can
      // find the list even when the user changed its id. The notes are taken from the object, not
      // from the row.
      ChangeDailySignalProgramListCommand command = new ChangeDailySignalProgramListCommand( SignalControl,
        e.Object.Id, id, name, e.Object.Notes );
      CommandProcessor.AddCommand( this, command );
      OnItemChanged( new ItemEventArgs( e.Object ) );
    }

    private void dataGridView_ObjectRemoved( object sender, ObjectRowEventArgs<DailySignalProgramList> e )
    {
      RemoveDailySignalProgramListCommand command = new RemoveDailySignalProgramListCommand( SignalControl,
        e.Object.Id );
      CommandProcessor.AddCommand( this, command );
      OnItemRemoved( new ItemEventArgs( e.Object ) );
    }

    private void dataGridView_ValidatingObjectId( object sender, ObjectIdValidatingEventArgs< DailySignalProgramList > e )
    {
      SignalGroupBasedSignalProgram signalProgram = SignalControl.GetSignalProgram( e.Id );
      // Lists and signal programs share one id space. An id is refused when ObjectIdForbidden
      // rejects it against any list with that id, or when a signal program already uses it.
      e.Cancel = ObjectIdForbidden( e.Object, SignalControl.GetDailySignalProgramList( e.Id ) ) ||
        ( signalProgram != null );
    }

    private void dataGridView_CreatingOrCopyingObject( object sender, GetIdEventArgs e )
    {
      // Both creating and copying get their new id from SignalControl, before CreatingObject or
      // ObjectCopied run.
      e.Id = SignalControl.GetUnusedDailySignalProgramListNumber();
    }

    void dataGridView_ObjectCopied( object sender, CopyObjectRowEventArgs< DailySignalProgramList > e )
    {
      DataGridViewRow row = dataGridView_.Rows[ e.RowIndex ];
      CopyDailySignalProgramListCommand command = new CopyDailySignalProgramListCommand( SignalControl,
        Configuration, e.Id, e.OriginalObject.Id );
      CommandProcessor.AddCommand( this, command );
      DailySignalProgramList dailySignalProgramList = SignalControl.GetDailySignalProgramList( e.Id );
      e.CopiedObject = dailySignalProgramList;
      // As in dataGridView_ObjectCreated, the notes column is filled from the copied object.
      row.Cells[ 3 ].Value = dailySignalProgramList.Notes;
      OnItemAdded( new ItemEventArgs( dailySignalProgramList ) );
    }

    private void dataGridView_GotoObject( object sender, ObjectRowEventArgs< DailySignalProgramList > e )
    {
      // Selects this list through SelectItem, using its type and id.
      SelectItem( typeof( DailySignalProgramList ), e.Object.Id );
    }

    /// <summary>
    /// Holds the id of the row selected when the view was left, so EnterView can select it again.
    /// </summary>
    private int lastSelectedObject_ = 0;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.dataGridView_ = new ObjectsDataGridView<DailySignalProgramList>();
      this.components = new System.ComponentModel.Container();
      ( (System.ComponentModel.ISupportInitialize)( this.dataGridView_ ) ).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridView_
      // 
      this.dataGridView_.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.dataGridView_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView_.Location = new System.Drawing.Point( 3, 3 );
      this.dataGridView_.Name = "dataDailySignalProgramList_";
      this.dataGridView_.Size = new System.Drawing.Size( 646, 539 );
      this.dataGridView_.TabIndex = 0;
      // 
      // DailySignalProgramListView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.Controls.Add( this.dataGridView_ );
      this.Name = "DailySignalProgramListView";
      this.Size = new System.Drawing.Size( 652, 545 );
      ( (System.ComponentModel.ISupportInitialize)( this.dataGridView_ ) ).EndInit();
      this.ResumeLayout( false );

    }

    #endregion

    /// <summary>
    /// Created in InitializeComponent. Both Initialize and EnterView depend on it, so the
    /// constructor must have run first.
    /// </summary>
    private ObjectsDataGridView< DailySignalProgramList > dataGridView_;
    private System.ComponentModel.IContainer components;
  }
}
