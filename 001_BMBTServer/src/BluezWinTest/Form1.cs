/*
 * Shows what the camera socket client reports as lines in a list. On load the form creates the
 * client, hooks its two events and then connects, and each event adds one text line.
 */
using System;
using System.Windows.Forms;
using BlackMagicCamera;
using Newtonsoft.Json;

namespace BluezWinTest
{
    public partial class Form1 : Form
    {
        private BlackMagicSocketClient client;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            client = new BlackMagicSocketClient();
            client.connectionEstablished += (s, connectionMessage) => AddLine(connectionMessage);
            client.commandArrived += (s, command) => AddLine(JsonConvert.SerializeObject(command,
                new JsonSerializerSettings {ContractResolver = new BlackMagicSocketClient.DynamicContractResolver(command.type)}));
            client.Connect();
        }

        private void AddLine(string line)
        {
            // BeginInvoke queues the add onto the form's thread without blocking the caller, so an
            // event raised on another thread can still touch the list.
            BeginInvoke(new Action(() => listBox1.Items.Add(line)));
        }
    }
}
