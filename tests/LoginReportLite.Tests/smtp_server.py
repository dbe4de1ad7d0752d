"""aiosmtpd on 127.0.0.1 for the tests: smtp_server.py smtp|starttls|smtps USER PASSWORD CERT KEY.
Prints "PORT <n>", then one JSON line for each message it receives; stops when stdin closes."""
import email, email.policy, hmac, json, socket, ssl, sys
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult

mode, user, password, cert, key = sys.argv[1:6]


def authenticator(server, session, envelope, mechanism, auth_data):
    ok = auth_data.login.decode() == user and auth_data.password.decode() == password
    return AuthResult(success=ok, handled=False)


class Handler:
    async def auth_CRAM__MD5(self, server, args):
        challenge = b"<1896.697170952@localhost>"
        answer = await server.challenge_auth(challenge)
        if not isinstance(answer, bytes):
            return AuthResult(success=False, handled=True)
        name, _, digest = answer.decode().rpartition(" ")
        expected = hmac.new(password.encode(), challenge, "md5").hexdigest()
        return AuthResult(success=name == user and hmac.compare_digest(digest, expected), handled=False)

    async def handle_DATA(self, server, session, envelope):
        msg = email.message_from_bytes(envelope.content, policy=email.policy.default)
        print(json.dumps({"from": envelope.mail_from, "to": envelope.rcpt_tos,
                          "authenticated": bool(session.authenticated), "subject": str(msg["subject"]),
                          "charset": msg.get_content_charset(), "body": msg.get_content()}), flush=True)
        return "250 OK"


ctx = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
ctx.load_cert_chain(cert, key)
with socket.socket() as s:
    s.bind(("127.0.0.1", 0))
    port = s.getsockname()[1]
controller = Controller(Handler(), hostname="127.0.0.1", port=port, authenticator=authenticator,
                        auth_require_tls=False, tls_context=ctx if mode == "starttls" else None,
                        ssl_context=ctx if mode == "smtps" else None)
controller.start()
print("PORT", port, flush=True)
sys.stdin.read()
controller.stop()
