namespace VELDATIX.InputControls
{
    #region using

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using VELDATIX.InputControls.Common;
    using Microsoft.Win32;

    #endregion

    /// <summary>
    /// Представляет элемент управления, с помощью которого можно задавать виртуальную раскладку клавиатуры.
    /// </summary>
    [LicenseProvider(typeof(VELDATIXLicenseProvider))]
    public class LayoutCreator : Control
    {
        /// <summary>
        /// Указывает, кликнули ли по кнопке мыши?
        /// </summary>
        private bool _isMouseDown;

        /// <summary>
        /// Двигается ли клавиша?
        /// </summary>
        private bool _isMoving;

        /// <summary>
        /// Указывает, находится ли курсор над рамкой изменения размера.
        /// </summary>
        private bool _isResizing;

        /// <summary>
        /// Последняя позиция мыши.
        /// </summary>
        private Point _lastMousePosition;

        /// <summary>
        /// Предыдущий ContetnPresenter.
        /// </summary>
        private ContentPresenter _prevContentPresenter;

        /// <summary>
        /// The adorner that resizes the selected key.
        /// </summary>
        private ResizingAdorner _resizingAdorner;

        /// <summary>
        /// Расстояние ресайза.
        /// </summary>
        private double _resizeDistance = 4.5;

        /// <summary>
        /// Длина притягивания.
        /// </summary>
        private double _stickyDistance = 5;

        /// <summary>
        /// Имя файла.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Команда создания новой раскладки.
        /// </summary>
        public static RoutedCommand NewCommand;

        /// <summary>
        /// Команда открытия раскладки.
        /// </summary>
        public static RoutedCommand OpenCommand;

        /// <summary>
        /// Команда сохранения раскладки.
        /// </summary>
        public static RoutedCommand SaveCommand;

        /// <summary>
        /// Команда сохранить раскладку как.
        /// </summary>
        public static RoutedCommand SaveAsCommand;

        /// <summary>
        /// Команда добавления новой клавиши.
        /// </summary>
        public static RoutedCommand AddCommand;

        /// <summary>
        /// Команда удаления клавиши.
        /// </summary>
        public static RoutedCommand DeleteCommand;

        /// <summary>
        /// Команда очистки раскладки.
        /// </summary>
        public static RoutedCommand ClearCommand;

        /// <summary>
        /// Команда создания раскладки по умолчанию.
        /// </summary>
        public static RoutedCommand DefaultLayoutCommand;

        /// <summary>
        /// Указывает текущую клавишу, над которой производятся какие либо действия.
        /// </summary>
        public static readonly DependencyProperty CurrentKeyProperty =
            DependencyProperty.Register("CurrentKey", typeof(Key), typeof(LayoutCreator));

        /// <summary>
        /// Указывает раскладку клавиатуры, которую нужно нарисовать.
        /// </summary>
        public static readonly DependencyProperty KbLayoutProperty =
            DependencyProperty.Register("KbLayout", typeof(KeyboardLayout), typeof(LayoutCreator));

        /// <summary>
        /// Указывает, отображать ли окно с возможностью изменить свойства клавиши.
        /// </summary>
        public static readonly DependencyProperty ShowPropertyPopupProperty =
            DependencyProperty.Register("ShowPropertyPopup", typeof(bool), typeof(LayoutCreator));

        /// <summary>
        /// Указывает стандартную ширину клавиш.
        /// </summary>
        public static readonly DependencyProperty DefaultWidthProperty =
            DependencyProperty.Register("DefaultWidth", typeof(double), typeof(LayoutCreator), new PropertyMetadata(40d));

        /// <summary>
        /// Указывает стандартная высоту клавиш.
        /// </summary>
        public static readonly DependencyProperty DefaultHeightProperty =
             DependencyProperty.Register("DefaultHeight", typeof(double), typeof(LayoutCreator), new PropertyMetadata(40d));

        /// <summary>
        /// Создает экземпляр класса <see cref="LayoutCreator"/> и выполняет инициализацию статических полей.
        /// </summary>
        static LayoutCreator()
        {
            // Makes the control look up its default template under its own type key instead of
            // Control's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutCreator), new FrameworkPropertyMetadata(typeof(LayoutCreator)));
            NewCommand = new RoutedCommand(VELDATIXResxIdentifiers.NewCommand, typeof(LayoutCreator));
            OpenCommand = new RoutedCommand(VELDATIXResxIdentifiers.OpenCommand, typeof(LayoutCreator));
            SaveCommand = new RoutedCommand(VELDATIXResxIdentifiers.SaveCommand, typeof(LayoutCreator));
            SaveAsCommand = new RoutedCommand(VELDATIXResxIdentifiers.SaveAsCommand, typeof(LayoutCreator));
            AddCommand = new RoutedCommand(VELDATIXResxIdentifiers.AddCommand, typeof(LayoutCreator));
            DeleteCommand = new RoutedCommand(VELDATIXResxIdentifiers.DeleteCommand, typeof(LayoutCreator));
            ClearCommand = new RoutedCommand(VELDATIXResxIdentifiers.ClearCommand, typeof(LayoutCreator));
            DefaultLayoutCommand = new RoutedCommand(VELDATIXResxIdentifiers.DefaultLayoutCommand, typeof(LayoutCreator));

            // Class bindings handle these commands for every instance. The static handlers get the
            // instance back from sender.
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(NewCommand, OnNewCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(OpenCommand, OnOpenCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(SaveCommand, OnSaveCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(SaveAsCommand, OnSaveAsCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(AddCommand, OnAddCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(DeleteCommand, OnDeleteCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(ClearCommand, OnClearCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(LayoutCreator), new CommandBinding(DefaultLayoutCommand, OnDefaultLayoutCommandExecuted));
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="LayoutCreator"/> и выполняет инициализацию его полей.
        /// </summary>
        public LayoutCreator()
        {
            KbLayout = new KeyboardLayout();
            // Subscribing lets a change of KeyboardLayoutId switch the system input language at
            // once.
            KbLayout.PropertyChanged += KbLayoutPropertyChanged;

            // Горячие клавиши.
            NewCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.N, ModifierKeys.Control));
            OpenCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.O, ModifierKeys.Control));
            SaveCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.S, ModifierKeys.Control));
            AddCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.K, ModifierKeys.Control));
            DeleteCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Delete));
            ClearCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.E, ModifierKeys.Control));
            DefaultLayoutCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.L, ModifierKeys.Control));

            // Validation is skipped in the designer so the control can render there. Outside it,
            // LicenseManager.Validate throws when no valid license is granted.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            LicenseManager.Validate(GetType());
        }

        /// <summary>
        /// Возвращает или задает информацию о текущей клавише. 
        /// Представляет собой зависимое свойство.
        /// </summary>
        public Key CurrentKey
        {
            get { return (Key)GetValue(CurrentKeyProperty); }
            set { SetValue(CurrentKeyProperty, value); }
        }

        /// <summary>
        /// Возвращает или задает информацию о раскладке. 
        /// Представляет собой зависимое свойство.
        /// </summary>
        public KeyboardLayout KbLayout
        {
            get { return (KeyboardLayout)GetValue(KbLayoutProperty); }
            set { SetValue(KbLayoutProperty, value); }
        }

        /// <summary>
        /// Возвращает или задает значение, указывающее, отображать ли окно с возможностью изменить 
        /// свойства клавиши. Представляет собой зависимое свойство.
        /// </summary>
        public bool ShowPropertyPopup
        {
            get { return (bool)GetValue(ShowPropertyPopupProperty); }
            set { SetValue(ShowPropertyPopupProperty, value); }
        }

        /// <summary>
        /// Возвращает или задает стандартную ширину клавиш. 
        /// Представляет собой зависимое свойство.
        /// </summary>
        public double DefaultWidth
        {
            get { return (double)GetValue(DefaultWidthProperty); }
            set { SetValue(DefaultWidthProperty, value); }
        }

        /// <summary>
        /// Возвращает или задает стандартную высоту клавиш. 
        /// Представляет собой зависимое свойство.
        /// </summary>
        public double DefaultHeight
        {
            get { return (double)GetValue(DefaultHeightProperty); }
            set { SetValue(DefaultHeightProperty, value); }
        }

        /// <summary>
        /// Обрабатывает событие предварительного просмотра трекинга мыши.
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            _isMouseDown = true;

            // Кликнули по клавише?
            _isMoving = CanMoveKeyFrom(e.OriginalSource as DependencyObject);

            _lastMousePosition = e.GetPosition(this);

            if (_isMoving)
            {
                // Every key is deselected first, so after the lookup below at most the clicked key
                // is selected.
                if (KbLayout != null && KbLayout.Keys != null)
                {
                    foreach (var key in KbLayout.Keys)
                    {
                        key.IsSelected = false;
                    }
                }
                
                var clickedKey = SelectKeyAt(e.OriginalSource as DependencyObject);
                // Clearing the property first makes the following assignment a real value change
                // even when the same key is clicked again. Without it, WPF would skip the change
                // notification for an equal value and bindings would not refresh.
                CurrentKey = null; // Is bugs with auto data bingind generate.
                CurrentKey = clickedKey;
            }
        }

        /// <summary>
        /// Обрабатывает событие предварительного просмотра движения мыши.
        /// </summary>
        /// <param name="e">Экземпляр класса <see cref="MouseEventArgs"/>, содержащий информацию о событии.</param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            var currentMousePos = e.GetPosition(this);

            if (_isMoving && _isMouseDown && CurrentKey != null)
            {
                // The key moves only once the pointer has travelled more than twice the sticky
                // distance (2 * 5 = 10) on either axis since the last accepted position. It then
                // jumps by the whole offset: with the last position (100,100) and the pointer at
                // (111,100), Left grows by 11. Smaller moves add up until they pass the threshold,
                // because _lastMousePosition is left unchanged until then.
                if (Math.Abs(currentMousePos.X - _lastMousePosition.X) > _stickyDistance * 2 ||
                    Math.Abs(currentMousePos.Y - _lastMousePosition.Y) > _stickyDistance * 2)
                {
                    Point keyPos = new Point(CurrentKey.Left, CurrentKey.Top);

                    // Adding only the pointer offset keeps the grab point on the key fixed, so the
                    // key does not jump to put its corner under the cursor.
                    CurrentKey.Left = keyPos.X - _lastMousePosition.X + currentMousePos.X;
                    CurrentKey.Top = keyPos.Y - _lastMousePosition.Y + currentMousePos.Y;

                    _lastMousePosition = currentMousePos;
                }
            }

            // Snapping runs on every move while the button is held, even when the key is not being
            // dragged, such as during a resize through the adorner. Keys with IsSelected set are
            // skipped, and the current key is among them, so it is never compared with itself. In
            // each loop the first matching key wins because of the break.
            if (_isMouseDown && CurrentKey != null)
            {
                foreach (var key in KbLayout.Keys)
                {
                    // Aligns the top edge with any other key whose top is within 4.5 units. For
                    // example, a Top of 72 becomes 70 if another key sits at 70.
                    if (!key.IsSelected && Math.Abs(CurrentKey.Top - key.Top) < _resizeDistance)
                    {
                        CurrentKey.Top = key.Top;
                        break;
                    }
                }

                foreach (var key in KbLayout.Keys)
                {
                    // Aligns the left edge the same way. An exact match here is what lets the
                    // width snap below fire.
                    if (!key.IsSelected && Math.Abs(CurrentKey.Left - key.Left) < _resizeDistance)
                    {
                        CurrentKey.Left = key.Left;
                        break;
                    }
                }

                if (_isResizing)
                {
                    foreach (var key in KbLayout.Keys)
                    {
                        // The width is copied only from a key whose Left is exactly equal. That
                        // usually holds only after the left-edge snap above, and it keeps a column
                        // of keys at one width.
                        if (!key.IsSelected && CurrentKey.Left == key.Left && Math.Abs(key.Width - CurrentKey.Width) < _resizeDistance)
                        {
                            CurrentKey.Width = key.Width;
                            break;
                        }
                    }

                    foreach (var key in KbLayout.Keys)
                    {
                        // The height is copied only from a key whose Top is exactly equal, which
                        // is the row alignment made by the top-edge snap.
                        if (!key.IsSelected && CurrentKey.Top == key.Top && Math.Abs(key.Height - CurrentKey.Height) < _resizeDistance)
                        {
                            CurrentKey.Height = key.Height;
                            break;
                        }
                    }
                }

                // These gap snaps run after the alignment snaps, so when both apply they take
                // precedence.
                foreach (var key in KbLayout.Keys)
                {
                    // A neighbour's right edge counts only if the current key is in the same row
                    // (tops within 4.5) and its left edge is within 5 of that right edge. The key
                    // is then placed 5 units to the right. Example: a neighbour at Left 10 with
                    // Width 40 ends at 50, so a current Left of 52 becomes 55.
                    double stickyPoint = key.Left + key.Width;
                    if (!key.IsSelected && Math.Abs(stickyPoint - CurrentKey.Left) < _stickyDistance &&
                        Math.Abs(CurrentKey.Top - key.Top) < _resizeDistance)
                    {
                        CurrentKey.Left = stickyPoint + _stickyDistance;
                        break;
                    }
                }

                foreach (var key in KbLayout.Keys)
                {
                    double stickyPoint = key.Top + key.Height;
                    // Unlike the horizontal case, there is no column check. The bottom of any
                    // unselected key within 5 units pushes the top to that bottom plus 5. Example:
                    // Top 70 and Height 40 give 110, so a Top of 113 becomes 115.
                    if (!key.IsSelected && Math.Abs(stickyPoint - CurrentKey.Top) < _stickyDistance)
                    {
                        CurrentKey.Top = stickyPoint + _stickyDistance;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Обрабатывает событие предварительного просмотра отпускания кнопки мыши.
        /// </summary>
        /// <param name="e">Аргументы события.</param>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Releasing the button stops dragging and snapping, but _isMoving keeps its value
            // until the next press.
            _isMouseDown = false;
        }

        /// <summary>
        /// Обработка события предварительного просмотра нажатий на клавиатуру.
        /// </summary>
        /// <param name="e">Аргументы событи.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (CurrentKey != null)
            {
                // The modifiers must be exactly Control to resize. Ctrl+Shift and every other
                // combination fall into the move branch.
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    if (e.Key == System.Windows.Input.Key.Up)
                    {
                        // Y grows downward, so Up lowers Top by one unit.
                        CurrentKey.Top -= 1;
                    }

                    if (e.Key == System.Windows.Input.Key.Down)
                    {
                        CurrentKey.Top += 1;
                    }

                    if (e.Key == System.Windows.Input.Key.Left)
                    {
                        CurrentKey.Left -= 1;
                    }

                    if (e.Key == System.Windows.Input.Key.Right)
                    {
                        CurrentKey.Left += 1;
                    }
                }
                else
                {
                    if (e.Key == System.Windows.Input.Key.Up)
                    {
                        // With Control held, Up and Down change Height and Left and Right change
                        // Width, one unit per press. No lower bound is applied here.
                        CurrentKey.Height -= 1;
                    }

                    if (e.Key == System.Windows.Input.Key.Down)
                    {
                        CurrentKey.Height += 1;
                    }

                    if (e.Key == System.Windows.Input.Key.Left)
                    {
                        CurrentKey.Width -= 1;
                    }

                    if (e.Key == System.Windows.Input.Key.Right)
                    {
                        CurrentKey.Width += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Получает выбранную (или нет) клавишу из позиции мыши.
        /// </summary>
        /// <param name="e">Координаты мыши на элементе.</param>
        /// <returns>Экземпляр класса <see cref="Key"/>, выбранный (или не выбранный) из позиции мыши.</returns>
        private Key SelectKeyAt(DependencyObject e)
        {
            DependencyObject dependencyObject = e;
            // The walk starts at the parent of the clicked element, so the element itself is never
            // tested. It climbs to the root or to the first ContentPresenter holding a Key.
            // Presenters whose content is not a Key still get their ZIndex changed, and the walk
            // goes on past them.
            while ((dependencyObject = VisualTreeHelper.GetParent(dependencyObject)) != null)
            {
                if (dependencyObject is ContentPresenter)
                {
                    // Only one presenter is raised at a time. The one raised before is dropped
                    // back to ZIndex 0 before the new one goes to Keys.Count - 1, which places the
                    // clicked key above its siblings.
                    if (_prevContentPresenter != null)
                    {
                        _prevContentPresenter.SetValue(Panel.ZIndexProperty, 0);
                        if (_resizingAdorner != null)
                            AdornerLayer.GetAdornerLayer(_resizingAdorner.AdornedElement)?.Remove(_resizingAdorner);
                    }

                    (dependencyObject as ContentPresenter).SetValue(Panel.ZIndexProperty, KbLayout.Keys.Count - 1);
                    // The raised presenter is kept so the next click can lower it again.
                    _prevContentPresenter = dependencyObject as ContentPresenter; // Trick. For ZIndex.

                    Key key = (dependencyObject as ContentPresenter).Content as Key;
                    if (key != null)
                    {
                        key.IsSelected = true;
                        _resizingAdorner = new ResizingAdorner(dependencyObject as ContentPresenter);
                        AdornerLayer.GetAdornerLayer(dependencyObject as Visual).Add(_resizingAdorner);
                        return key;
                    }
                }
            }

            // Null means the click was not on a key, and CurrentKey is cleared.
            return null;
        }

        /// <summary>
        /// Получает состояние, возможно ли сдвинуть клавишу за данную точку.
        /// </summary>
        /// <param name="e">Координаты мыши на элементе.</param>
        /// <returns>Состояние.</returns>
        private bool CanMoveKeyFrom(DependencyObject e)
        {
            DependencyObject dependencyObject = e;
            while ((dependencyObject = VisualTreeHelper.GetParent(dependencyObject)) != null)
            {
                // The field is overwritten for every ancestor visited. It ends up true only when
                // the walk stops at a ResizingAdorner, because that is the one match that returns
                // at once. A walk that reaches the root without a match leaves it false.
                _isResizing = dependencyObject is ResizingAdorner;

                if (dependencyObject is System.Windows.Controls.MenuItem ||
                    dependencyObject is System.Windows.Controls.TextBox ||
                    dependencyObject is ResizingAdorner ||
                    dependencyObject is Popup ||
                    dependencyObject is CheckBox)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды сохранения раскладки.
        /// </summary>
        private void SaveCommandExecuted()
        {
            // Without a remembered file name the user is asked for a path each time. The chosen
            // path is not stored in _fileName, so only Save As or Open sets it.
            if (string.IsNullOrEmpty(_fileName))
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Keyboard Layout|*.kblyt" };
                // ShowDialog returns a nullable bool. A cancelled dialog gives false, and nothing
                // is saved.
                if (saveFileDialog.ShowDialog().Value)
                {
                    Serializer.Instance.Save(saveFileDialog.FileName, KbLayout);
                }
            }
            else
            {
                Serializer.Instance.Save(_fileName, KbLayout);
            }
        }

        /// <summary>
        /// Представляет метод сохранения раскладки в новый файл.
        /// </summary>
        private void SaveAsCommandExecuted()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Keyboard Layout|*.kblyt" };
            if (saveFileDialog.ShowDialog().Value)
            {
                // The path is remembered first, so a later Save writes to the same file without
                // asking.
                _fileName = saveFileDialog.FileName;
                Serializer.Instance.Save(saveFileDialog.FileName, KbLayout);
            }
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды " открытия раскладки.
        /// </summary>
        private void OpenCommandExecuted()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "Keyboard Layout|*.kblyt" };
            if (openFileDialog.ShowDialog().Value)
            {
                KeyboardLayout layout = (KeyboardLayout)Serializer.Instance.Load(openFileDialog.FileName, typeof(KeyboardLayout));
                // A file that cannot be read leaves the open layout and file name as they were;
                // Load has already shown the error.
                if (layout == null)
                    return;
                _fileName = openFileDialog.FileName;
                // Loading replaces the whole layout object, so the PropertyChanged handler must be
                // attached again to the new instance.
                KbLayout = layout;
                KbLayout.PropertyChanged += KbLayoutPropertyChanged;
                // The handler is attached only after the load, so the loaded id raises no change.
                // The system language is therefore switched here explicitly.
                ChangeCurrentKeyboardLayoutId();
            }
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды добавления клавиши.
        /// </summary>
        /// <param name="param">Параметр команды.</param>
        private void AddCommandExecuted(object param)
        {
            // A null parameter adds a blank key. A string that matches no case adds nothing.
            if (param == null)
            {
                // A blank key gets the default size through the code after the switch.
                KbLayout.Keys.Add(new Key());
            }
            else
            {
                switch (param.ToString())
                {
                    case "Lang":
                        KbLayout.Keys.Add(Key.LANG);
                        break;
                    case "Esc":
                        KbLayout.Keys.Add(Key.ESC);
                        break;
                    case "F1":
                        KbLayout.Keys.Add(Key.F1);
                        break;
                    case "F2":
                        KbLayout.Keys.Add(Key.F2);
                        break;
                    case "F3":
                        KbLayout.Keys.Add(Key.F3);
                        break;
                    case "F4":
                        KbLayout.Keys.Add(Key.F4);
                        break;
                    case "F5":
                        KbLayout.Keys.Add(Key.F5);
                        break;
                    case "F6":
                        KbLayout.Keys.Add(Key.F6);
                        break;
                    case "F7":
                        KbLayout.Keys.Add(Key.F7);
                        break;
                    case "F8":
                        KbLayout.Keys.Add(Key.F8);
                        break;
                    case "F9":
                        KbLayout.Keys.Add(Key.F9);
                        break;
                    case "F10":
                        KbLayout.Keys.Add(Key.F10);
                        break;
                    case "F11":
                        KbLayout.Keys.Add(Key.F11);
                        break;
                    case "F12":
                        KbLayout.Keys.Add(Key.F12);
                        break;
                    case "Tab":
                        KbLayout.Keys.Add(Key.TAB);
                        break;
                    case "CapsLock":
                        KbLayout.Keys.Add(Key.CAPSLOCK);
                        break;
                    case "Shift":
                        KbLayout.Keys.Add(Key.SHIFT);
                        break;
                    case "Ctrl":
                        KbLayout.Keys.Add(Key.CTRL);
                        break;
                    case "Windows":
                        KbLayout.Keys.Add(Key.WINDOWS);
                        break;
                    case "Alt":
                        KbLayout.Keys.Add(Key.ALT);
                        break;
                    case "Space":
                        KbLayout.Keys.Add(Key.SPACE);
                        break;
                    case "Menu":
                        KbLayout.Keys.Add(Key.CONTEXT);
                        break;
                    case "Enter":
                        KbLayout.Keys.Add(Key.ENTER);
                        break;
                    case "Backspace":
                        KbLayout.Keys.Add(Key.BACKSPACE);
                        break;
                    case "Delete":
                        KbLayout.Keys.Add(Key.DELETE);
                        break;
                    case "Up":
                        KbLayout.Keys.Add(Key.KEYUP);
                        break;
                    case "Down":
                        KbLayout.Keys.Add(Key.KEYDOWN);
                        break;
                    case "Left":
                        KbLayout.Keys.Add(Key.KEYLEFT);
                        break;
                    case "Right":
                        KbLayout.Keys.Add(Key.KEYRIGHT);
                        break;
                    default:
                        return;
                }
            }

            // The default size goes to whatever key is last in the collection. With DefaultWidth
            // and DefaultHeight at their defaults, that is 40 by 40.
            if (KbLayout.Keys.Count > 0)
            {
                KbLayout.Keys[KbLayout.Keys.Count - 1].Width = DefaultWidth;
                KbLayout.Keys[KbLayout.Keys.Count - 1].Height = DefaultHeight;
            }
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды удаления клавиши.
        /// </summary>
        private void DeleteCommandExecuted()
        {
            if (KbLayout != null)
            {
                for (int i = 0; i < KbLayout.Keys.Count; i++)
                {
                    if (KbLayout.Keys[i].IsSelected)
                    {
                        // Removed by its index, since Remove would take the first key with equal
                        // codes, such as another blank key. Only the first selected key is removed.
                        KbLayout.Keys.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды очистки раскладки.
        /// </summary>
        private void ClearCommandExecuted()
        {
            KbLayout.Keys.Clear();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды создания новой раскладки.
        /// </summary>
        private void NewCommandExecuted()
        {
            // A new layout object is created and subscribed before its id is set. If the id
            // assignment raises the KeyboardLayoutId change, it then reaches
            // KbLayoutPropertyChanged.
            KbLayout = new KeyboardLayout();
            KbLayout.PropertyChanged += KbLayoutPropertyChanged;
            // The new layout starts with the keyboard layout that is active in the system.
            KbLayout.KeyboardLayoutId = WinApi.GetActiveKeyboardLayout();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды создания раскладки по умолчанию.
        /// </summary>
        private void DefaultLayoutCommandExecuted()
        {
            KbLayout = new KeyboardLayout();
            KbLayout.PropertyChanged += KbLayoutPropertyChanged;
            KbLayout.KeyboardLayoutId = WinApi.GetActiveKeyboardLayout();
            
            ObservableCollection<Key> keys = new ObservableCollection<Key>();

            double left = 30;
            double top = 10; 
            // A step of 45 equals the default key size of 40 plus the 5-unit gap that the sticky
            // snapping keeps, so generated rows look like hand-snapped ones.
            const double KeyDistance = 45;

            keys.Add(PlaceKey(Key.ESC, left, top));

            // The extra 90 instead of 45 leaves a gap after Esc. F1 to F4 land at 120, 165, 210
            // and 255.
            left += 90;

            keys.Add(PlaceKey(Key.F1, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F2, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F3, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F4, left, top));

            // Groups of function keys are separated by 70. F5 to F8 land at 325 to 460, and F9 to
            // F12 at 530 to 665.
            left += 70;

            keys.Add(PlaceKey(Key.F5, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F6, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F7, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F8, left, top));

            left += 70;

            keys.Add(PlaceKey(Key.F9, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F10, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F11, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.F12, left, top));

            left = 10;
            top = 70;
            // The number row at Top 70 has 13 plain keys at Left 10 to 550. Left ends at 595,
            // where Backspace starts with a width of 110.
            for (int i = 0; i < 13; i++)
            {
                // Plain keys receive only a position here. Their size is whatever a new Key has by
                // default.
                keys.Add(new Key() { Left = left, Top = top });
                left += KeyDistance;
            }

            keys.Add(ResizeKey(Key.BACKSPACE, left, top, 110));

            left = 10;
            top += KeyDistance;
            keys.Add(ResizeKey(Key.TAB, left, top, 80));

            // The row at Top 115 starts after Tab (width 80) plus a 5 gap, at 95. Its 12 keys end
            // with Left at 635.
            left += 85;

            for (int i = 0; i < 12; i++)
            {
                keys.Add(new Key() { Left = left, Top = top });
                left += KeyDistance;
            }

            left += 10;

            // Enter starts at 645 with a height of 85, so it spans this row and the next (115 to
            // 200). The next row's keys stop before 645 and do not overlap it.
            keys.Add(ResizeKeyWithHeight(Key.ENTER, left, top, 60, 85));

            left = 10;
            top += KeyDistance;

            keys.Add(ResizeKey(Key.CAPSLOCK, left, top, 90));

            // Caps Lock is 90 wide, so this row starts at 105. Its last plain key sits at 600 and
            // ends at 640, under the left side of Enter.
            left += 95;

            for (int i = 0; i < 12; i++)
            {
                keys.Add(new Key() { Left = left, Top = top });
                left += KeyDistance;
            }

            left = 10;
            top += KeyDistance;

            keys.Add(ResizeKey(Key.SHIFT, left, top, 60));

            left += 65;

            for (int i = 0; i < 11; i++)
            {
                keys.Add(new Key() { Left = left, Top = top });
                left += KeyDistance;
            }

            // The right Shift starts where the 11-key run ends (Left 570), and the language key
            // follows at 665.
            keys.Add(ResizeKey(Key.SHIFT, left, top, 90));

            left += 95;

            keys.Add(PlaceKey(Key.LANG, left, top));

            left = 10;
            top += KeyDistance;

            keys.Add(ResizeKey(Key.CTRL, left, top, 75));

            left += 80;

            keys.Add(PlaceKey(Key.WINDOWS, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.ALT, left, top));
            left += KeyDistance;
            // The bottom row at Top 250 is Ctrl (75 wide) at 10, then Windows at 90, Alt at 135
            // and Space at 180 with a width of 255. Context comes at 440, then Delete and the
            // arrow keys every 45, up to 665.
            keys.Add(ResizeKey(Key.SPACE, left, top, 255));
            left += 260;
            keys.Add(PlaceKey(Key.CONTEXT, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.DELETE, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.KEYLEFT, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.KEYRIGHT, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.KEYUP, left, top));
            left += KeyDistance;
            keys.Add(PlaceKey(Key.KEYDOWN, left, top));
            // The collection is built in full and assigned once at the end, instead of adding keys
            // to the live layout one by one.
            KbLayout.Keys = keys;
        }

        /// <summary>
        /// Представляет метод, устанавливающий место и размеры для клавиши.
        /// </summary>
        /// <param name="key">Клавиша</param>
        /// <param name="left">Позиция слева на поверхности.</param>
        /// <param name="top">Позиция сверху на поверхности.</param>
        /// <param name="width">Ширина клавиши.</param>
        /// <param name="height">Высота клавиши.</param>
        /// <returns> Экземпляр класса <see cref="Key"/>, устанавливающий место и размеры для данной клавиши.</returns>
        private Key ResizeKeyWithHeight(Key key, double left, double top, double width, double height)
        {
            key.Left = left;
            key.Top = top;
            key.Width = width;
            key.Height = height;

            return key;
        }

        /// <summary>
        /// Представляет метод, устанавливающий место и размеры для клавиши.
        /// </summary>
        /// <param name="key">Клавиша.</param>
        /// <param name="left">Позиция слева на поверхности.</param>
        /// <param name="top">Позиция сверху на поверхности.</param>
        /// <param name="width">Ширина клавиши.</param>
        /// <returns> Экземпляр класса <see cref="Key"/>, устанавливающий место и размеры для данной клавиши.</returns>
        private Key ResizeKey(Key key, double left, double top, double width)
        {
            key.Left = left;
            key.Top = top;
            key.Width = width;

            return key;
        }

        /// <summary>
        /// Представляет метод, устанавливающий место и размеры для клавиши.
        /// </summary>
        /// <param name="key">Клавиша.</param>
        /// <param name="left">Позиция слева на поверхности.</param>
        /// <param name="top">Позиция сверху на поверхности.</param>
        /// <returns> Экземпляр класса <see cref="Key"/>, устанавливающий место и размеры для данной клавиши.</returns>
        private Key PlaceKey(Key key, double left, double top)
        {
            key.Left = left;
            key.Top = top;

            return key;
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке событии PropertyChanged раскладки клавиатуры.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void KbLayoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "KeyboardLayoutId")
            {
                ChangeCurrentKeyboardLayoutId();
            }
        }

        /// <summary>
        /// Представляет метод, устанавливающий текущую раскладку клавиатуры.
        /// </summary>
        private void ChangeCurrentKeyboardLayoutId()
        {
            // Switches the system input language to the id stored in the current layout.
            WinApi.ChangeLanguage(KbLayout.KeyboardLayoutId);
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды нового файла раскладки.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnNewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).NewCommandExecuted();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды открытия файла раскладки.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnOpenCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).OpenCommandExecuted();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды сохранения файла раскладки.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnSaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).SaveCommandExecuted();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды сохранения файла раскладки как.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnSaveAsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).SaveAsCommandExecuted();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды добавления клавиши.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnAddCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).AddCommandExecuted(e.Parameter);
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды удаления клавиши.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnDeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).DeleteCommandExecuted();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды очистки раскладки.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnClearCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).ClearCommandExecuted();
        }

        /// <summary>
        /// Представляет метод, выполняемый при обработке команды создания раскладки по умолчанию.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private static void OnDefaultLayoutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as LayoutCreator).DefaultLayoutCommandExecuted();
        }
    }
}
